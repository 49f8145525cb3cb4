using System;

/// <summary>
/// The constructor stores nothing, so this attribute only marks a method by its presence.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute {

  // Type specifies the delegate type.
  public MonoPInvokeCallbackAttribute( Type type ) { }
}
