namespace SWAT.NCover
{
    using System;

    /// <summary>
    /// Carries no data, so only its presence can be detected; it may appear at most once per
    /// assembly, module, type, constructor, method, property or event.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct | AttributeTargets.Module, AllowMultiple=false)]
    public class CoverageExcludeAttribute : Attribute
    {
    }
}
