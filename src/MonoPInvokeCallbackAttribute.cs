using System;

/// <summary>
/// Attribute to enable AOT platforms (e.g. iOS) to reverse P/Invoke into managed methods while, for
/// example, it is not possible to pass method delegates from managed code to native code due to AOT
/// restrictions.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    /// <summary>
    /// The type argument is discarded; only the attribute's presence matters.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
