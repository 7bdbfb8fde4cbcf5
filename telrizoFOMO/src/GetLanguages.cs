/*
 * Always reports English (Languages.EN_Eng) as the language, through IGetLanguages.
 */
using Central_API.DTO;
using telrizo.FOMO.Core;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class GetLanguages : IGetLanguages, IInjectable
    {
        public Languages Process()
        {
            return Languages.EN_Eng;
        }
    }
}
