using System;

/// <summary>
/// Marks an int property as an upgrade level stored under the given id.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class UpgradeAttribute : Attribute
{
    public string ID;

    public UpgradeAttribute(string id)
    {
        ID = id;
    }
}
