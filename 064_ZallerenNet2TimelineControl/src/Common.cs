// FilterControl imports Zalleren.Net2.Common but uses none of its types; the namespace is
// declared here so that the import resolves.
namespace Zalleren.Net2.Common
{
}
