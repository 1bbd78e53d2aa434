/*
 * Disclosure data of the system and its records, plus two yes-or-no operations about disclosing
 * the installation and the site information.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.DisclosureService
{
    public interface IDisclosureSrv
    {
        IList<DisclosureInfoVo> DisclosureInfos { get; }

        DisclosureSystemInfoVo DisclosureSystemInfo { get; }

        bool ShouldDiscloseInstallation();

        bool DiscloseSiteInfo();
    }
}
