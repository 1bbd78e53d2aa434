// Namespaces that files of this part import but take nothing from; declaring them keeps the
// imports valid.
namespace CardItems { }
namespace Zalleren.Net2.CardDesigner.ApplicationItems { }
namespace Zalleren.Net2.CardDesigner.BaseItems { }
namespace Zalleren.Net2.CardDesigner.Cards { }
namespace Zalleren.Net2.CardDesigner.EventHandlers { }
namespace Zalleren.Net2.CardDesigner.Transactions { }
namespace Zalleren.Net2.GraphicsLibrary { }
namespace Zalleren.Net2.OEMInterfaces { }
// A namespace of part 013 that TextItem imports; nothing is taken from it either.
namespace Zalleren.ApplicationShared.Utils { }
