// Namespaces that files of this library import but take nothing from. The generated table
// adapters and the other sets they stood for are not in the source; declaring the namespaces keeps
// the imports valid.
namespace Zalleren.Net2.OemClientLibrary.EventsSetTableAdapters { }
namespace Zalleren.Net2.OemClientLibrary.IndividualReaderAreasSetTableAdapters { }
namespace Zalleren.Net2.OemClientLibrary.IndividualReaderChildAreasSetTableAdapters { }
namespace Zalleren.Net2.OemClientLibrary.IndividualReaderParentAreasSetTableAdapters { }
namespace Zalleren.Net2.OemClientLibrary.ReaderActionsbyDateSetTableAdapters { }
namespace Zalleren.Net2.OemClientLibrary.ReferencesSetTableAdapters { }
namespace Zalleren.Net2.OemClientLibrary.DoorEvents { }
namespace Zalleren.Net2.OemClientLibrary.Properties { }
namespace Zalleren.Net2.OemClientLibrary.OemSystemSettingsDataSet { }
namespace Zalleren.Net2.OemClientLibrary.OemUserDefinedReportTemplateDataSet { }
namespace Zalleren.Net2.OemClientLibrary.RawEventDataSet { }
namespace Zalleren.Net2.OemClientLibrary.Remoting { }
namespace Zalleren.Net2.OemServerLibrary.Remoting { }
namespace Zalleren.Net2.OemInterfaces { }
namespace Zalleren.Net2.EventClientLibrary { }
namespace Zalleren.Net2.EventClientLibrary.EventContainer { }
namespace Zalleren.Net2.EventClientLibrary.Security { }
namespace Zalleren.Remoting.Exceptions { }
namespace ServerSDKMcsUtil { }
// Namespaces of other parts that two files import; nothing is taken from them either.
namespace Zalleren.Net2.Utils.Extensions { }
namespace Zalleren.Utils { }
