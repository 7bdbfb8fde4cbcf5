/*
 * Always reports the client platform as Mob_Adr, through IGetClientPlatforms.
 */
using Central_API.DTO;
using telrizo.FOMO.Core;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class GetClientPlatforms : IGetClientPlatforms, IInjectable
    {
        public ClientPlatforms Process()
        {
            return ClientPlatforms.Mob_Adr;
        }
    }
}
