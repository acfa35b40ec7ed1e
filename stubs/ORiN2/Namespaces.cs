// Stand-in for DENSO's ORiN2 SDK: the COM interop type and the namespaces that this provider's files import but
// take nothing from. It is not DENSO's library.
namespace CAOPROVLib
{
    /// <summary>
    /// The controller's COM event interface, named by the provider's ComSourceInterfaces attribute.
    /// </summary>
    public interface _ICaoProvControllerEvents
    {
    }
}

namespace ORiN2
{
    internal static class NamespaceHolder { }
}

namespace ORiN2.CAO.Provider.Types
{
    internal static class NamespaceHolder { }
}

namespace ORiN2.CAO.Provider.Exception
{
    internal static class NamespaceHolder { }
}
