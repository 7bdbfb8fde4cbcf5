/*
 * Sets a debug level from marker files in external storage: 0 by default, 1 if debug1.txt exists,
 * 2 if debug2.txt exists.
 */
using System;
using System.IO;
using telrizo.FOMO.Core;
using PelneVan.Core;

namespace telrizo.FOMO
{
    public class GetDebugLevel : IGetDebugLevel, IInjectable
    {
        public GetDebugLevel()
        {
        }

        public int Process()
        {
            var level = 0;
            if (File.Exists(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "debug1.txt")))
            {
                level = 1;
            }

            // This check runs second, so debug2.txt wins when both files are present.
            if (File.Exists(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "debug2.txt")))
            {
                level = 2;
            }

            return level;
        }
    }
}
