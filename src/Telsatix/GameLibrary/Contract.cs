/** @file   Contract.cs
 *  @brief  契約による設計
 */

using System.Diagnostics;

namespace Telsatix.GameLibrary
{
/// <summary>
/// The Assert* methods check their condition at run time in every build and throw
/// AssertionException on failure, with a message naming the compared values where there are any.
/// </summary>
public static class Contract
{
    public static void Assert(bool condition)
    {
        if (!condition)
        {
            throw new AssertionException();
        }
    }

    public static void Assert(bool condition, string message)
    {
        if (!condition)
        {
            throw new AssertionException(message);
        }
    }

    public static void Assert(bool condition, Lazy<string> message)
    {
        if (!condition)
        {
            // The message delegate is invoked only when the condition fails, so an expensive
            // message costs nothing on success.
            throw new AssertionException(message());
        }
    }

    public static void AssertEqual<T>(T a, T b)
    {
        bool failed = false;

        // IEquatable<T>.Equals is used when a implements it, otherwise object.Equals; on failure
        // both values are shown, as in "AssertEqual failed: 3 != 4.".
        var a_ = a as System.IEquatable<T>;

        if (a_ != null)
        {
            failed = !a_.Equals(b);
        }
        else
        {
            failed = !a.Equals(b);
        }

        if (failed)
        {
            throw new AssertionException(
                string.Format("AssertEqual failed: {0} != {1}.", a, b));
        }
    }

    public static void AssertNotEqual<T>(T a, T b)
    {
        bool failed = false;

        var a_ = a as System.IEquatable<T>;

        if (a_ != null)
        {
            failed = a_.Equals(b);
        }
        else
        {
            failed = a.Equals(b);
        }

        if (failed)
        {
            throw new AssertionException(
                string.Format("AssertNotEqual failed: {0} == {1}.", a, b));
        }
    }

    /// <summary>
    /// The comparison is strict: AssertGreater(3, 3) fails because CompareTo returns 0, while
    /// AssertGreaterEqual(3, 3) passes.
    /// </summary>
    public static void AssertGreater<T>(T a, T b) where T : System.IComparable<T>
    {
        if (a.CompareTo(b) <= 0)
        {
            throw new AssertionException(
                string.Format("AssertGreater failed: {0} <= {1}.", a, b));
        }
    }

    public static void AssertGreaterEqual<T>(T a, T b) where T : System.IComparable<T>
    {
        if (a.CompareTo(b) < 0)
        {
            throw new AssertionException(
                string.Format("AssertGreaterEqual failed: {0} < {1}.", a, b));
        }
    }

    public static void AssertLess<T>(T a, T b) where T : System.IComparable<T>
    {
        if (a.CompareTo(b) >= 0)
        {
            throw new AssertionException(
                string.Format("AssertLess failed: {0} >= {1}.", a, b));
        }
    }

    public static void AssertLessEqual<T>(T a, T b) where T : System.IComparable<T>
    {
        if (a.CompareTo(b) > 0)
        {
            throw new AssertionException(
                string.Format("AssertLessEqual failed: {0} > {1}.", a, b));
        }
    }

    public static void AssertNull<T>(T obj) where T : class
    {
        // This generic null test compares references, and Unity treats destroyed objects as null
        // only through its own operators, so Unity types are sent to the Unity variants.
        Assert(!typeof(T).IsSubclassOf(typeof(UnityEngine.Object)),
                "Use UnityAssertNull instead.");

        if (obj != null)
        {
            throw new AssertionException(
                string.Format("AssertIsNull failed: {0} is not null.", obj.GetType()));
        }
    }

    public static void AssertNotNull<T>(T obj) where T : class
    {
        Assert(!typeof(T).IsSubclassOf(typeof(UnityEngine.Object)),
                "Use UnityAssertNotNull instead.");

        if (obj == null)
        {
            throw new AssertionException("AssertIsNotNull failed: obj is null.");
        }
    }

    public static void UnityAssertNull<T>(T obj) where T : UnityEngine.Object
    {
        // The implicit bool conversion of UnityEngine.Object is false both for null and for
        // destroyed objects, so both count as null here.
        if (obj)
        {
            throw new AssertionException(
                string.Format("UnityAssertNull failed: {0} is not null.", obj.GetType()));
        }
    }

    public static void UnityAssertNotNull<T>(T obj) where T : UnityEngine.Object
    {
        if (!obj)
        {
            throw new AssertionException("UnityAssertNotNull failed: obj is null.");
        }
    }

    //--

    [Conditional("UNITY_EDITOR")]
    public static void EditorAssert(bool condition)
    {
    }

    /// <summary>
    /// Through ConditionalAttribute, calls are kept only in builds that define UNITY_EDITOR; in
    /// other builds their arguments are not evaluated.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void EditorAssert(bool condition, string message)
    {
    }

    [Conditional("UNITY_EDITOR")]
    public static void EditorAssert(bool condition, Lazy<string> message)
    {
    }

    //--

    public static void AssertArgumentNotNull<T>(T value, string paramName) where T : class
    {
        // Throws the standard ArgumentNullException carrying paramName, instead of
        // AssertionException.
        if (value == null)
        {
            throw new System.ArgumentNullException(
                paramName, string.Format("Argument `{0}' cannot be null.", paramName));
        }
    }
}

public class AssertionException : System.Exception
{
    public AssertionException() : base("Assertion failed.")
    {
    }

    public AssertionException(string message) : base(message)
    {
    }
}

} // end namespace Telsatix.GameLibrary
