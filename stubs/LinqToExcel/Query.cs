// Stand-in for LinqToExcel's LinqToExcel.Query namespace, which TestCommands imports without using
// any of its types.
namespace LinqToExcel.Query
{
    internal static class NamespaceHolder
    {
    }
}
