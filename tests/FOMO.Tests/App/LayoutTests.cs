/*
 * Scans every C# source under the app's source tree with regular expressions and checks what it
 * finds. For each layout a file inflates, it checks that the generated Resource.Layout class has a
 * matching field and that the layout XML exists in the test output. The view ids the file looks up
 * must also be declared in one of that file's layouts and exist in Resource.Id. The source root is
 * found by walking up from this test file's own path.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace FOMO.Tests.App
{
    public class LayoutTests
    {
        /// <summary>
        /// For each of telrizoFOMO's source files: every Resource.Layout it inflates is in the output's
        /// Resources/layout and declared in Resource.Layout, and every id it looks up
        /// (FindViewById, fragment container) is in one of those layouts.
        /// </summary>
        [Fact]
        public void EveryInflatedLayoutExistsWithTheIdsTheCodeLooksUp()
        {
            // The search starts from this file's source path and moves up one folder at a time. If
            // no ancestor holds the app folder, GetDirectoryName ends at null and Path.Combine
            // throws.
            var src = ThisFile();
            while (!Directory.Exists(Path.Combine(src, "telrizoFOMO")))
                src = Path.GetDirectoryName(src);
            src = Path.Combine(src, "telrizoFOMO", "src");
            var layoutDir = Path.Combine(AppContext.BaseDirectory, "Resources", "layout");
            var checkedLayouts = 0;
            foreach (var file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
            {
                var code = File.ReadAllText(file);
                // Distinct makes a layout inflated several times in one file count once, and files
                // that inflate nothing are skipped.
                var layouts = Regex.Matches(code, @"Resource\.Layout\.(\w+)").Select(m => m.Groups[1].Value).Distinct().ToList();
                if (layouts.Count == 0)
                    continue;
                // Ids are taken only when they are the first argument of FindViewById, generic or
                // not, or of a .Replace call. For example,
                // FindViewById<TextView>(Resource.Id.title) yields "title".
                var ids = Regex.Matches(code, @"(?:FindViewById(?:<[\w.]+>)?|\.Replace)\(\s*Resource\.Id\.(\w+)").Select(m => m.Groups[1].Value).Distinct();
                var declared = layouts.Select(l =>
                {
                    Assert.NotNull(typeof(telrizo.FOMO.Droid.Resource.Layout).GetField(l));
                    var path = Path.Combine(layoutDir, l + ".axml");
                    Assert.True(File.Exists(path), $"{Path.GetFileName(file)}: layout {l} missing");
                    // The counter counts per file, so a layout shared by two files is counted
                    // twice.
                    checkedLayouts++;
                    // Attributes match on their local name whatever their namespace, and a value
                    // such as "@+id/title" is cut at its last '/' to give "title".
                    return XDocument.Load(path).Descendants().SelectMany(e => e.Attributes())
                        .Where(a => a.Name.LocalName == "id").Select(a => a.Value.Split('/').Last()).ToList();
                }).SelectMany(x => x).ToHashSet();
                foreach (var id in ids)
                {
                    Assert.True(declared.Contains(id), $"{Path.GetFileName(file)}: id {id} in none of {string.Join(", ", layouts)}");
                    Assert.NotNull(typeof(telrizo.FOMO.Droid.Resource.Id).GetField(id));
                }
            }
            // The floor fails the test if the scan finds too few layouts, for example when it
            // searches the wrong folder.
            Assert.True(checkedLayouts >= 18);
        }

        /// <summary>
        /// CallerFilePath fills the default argument at the call site with the caller's source
        /// path.
        /// </summary>
        static string ThisFile([CallerFilePath] string path = null) => path;
    }
}
