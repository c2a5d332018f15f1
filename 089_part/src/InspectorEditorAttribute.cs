/*
 * Two attributes, each holding a name and a class-name string; without AttributeUsage, either can
 * mark any target.
 */
using System;

public class CustomInspectorPropertyAttribute : Attribute {
    public string name;
    public string CustomPropertyUIClassName;
}

public class CustomInspectorWindowItemAttribute : Attribute {
    public string name;

    public string CustomWindowItemClassName;
}
