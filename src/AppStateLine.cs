using UnityEngine;

/// <summary>
/// Start and Update are empty, so attaching this component does nothing at runtime.
/// </summary>
public class AppStateLine : MonoBehaviour
{
    
    void Start()
    {

    }



// Update is called once per frame
    void Update()
    {

    }
}
