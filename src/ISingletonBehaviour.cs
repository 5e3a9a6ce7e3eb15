/// <summary>
/// Marks a MonoBehaviour that SingletonBehaviours may find or create.
/// </summary>
public interface ISingletonBehaviour
{
}
