/*
 * Picks the working data directory: the personal folder by default, or SplashActivity.externalPath
 * when SplashActivity.external is set.
 */
using System;
using telrizo.FOMO.Core;
using telrizo.FOMO.Droid;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class GetLocalWorkDir : IGetDataDir, IInjectable
    {
        public string Work()
        {
            if (!SplashActivity.external)
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            return SplashActivity.externalPath;
        }
    }
}
