using System;

/// <summary>
/// Marks a field that holds an achievement id.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class achievment : Attribute {
}
