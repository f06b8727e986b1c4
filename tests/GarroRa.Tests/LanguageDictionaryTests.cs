/*
 * Checks that the zh-CN and en-US language dictionaries hold every key the application reads. It
 * climbs from the output folder to the source folder and loads the x:Key of each top-level element
 * of both XAML dictionaries. It then gathers the needed keys in three ways: literal arguments of
 * FromResourceDictionary calls, dotted string literals in files that pass that call a non-literal
 * key, and DynamicResource references in XAML files. Literals that have a numbered "1" key are
 * treated as families, and each dictionary must hold every number from 1 up to the larger count of
 * the two.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// 语言词典必须含有代码按键读取的每个字符串（CLanguageHelper.FromResourceDictionary 找不到键时抛出异常）
    /// </summary>
    public class LanguageDictionaryTests
    {
        /// <summary>
        /// x:Key lives in the XAML language namespace, so the attribute lookup must join this
        /// namespace with the local name "Key"; a bare "Key" would match nothing.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Climbs parent folders until one holds src/GarroRa.csproj, so it works wherever the
        /// output folder sits; if the root is passed without a match, the assertion fails instead
        /// of returning a path.
        /// </summary>
        private static string SrcDir()
        {
            DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (d != null && !File.Exists(Path.Combine(d.FullName, "src", "GarroRa.csproj")))
            {
                d = d.Parent;
            }
            Assert.NotNull(d);
            return Path.Combine(d.FullName, "src");
        }

        private static HashSet<string> Keys(string file)
        {
            // Only the root's direct children count; an element without x:Key adds null to the
            // set.
            return new HashSet<string>(XDocument.Load(file).Root.Elements()
                .Select(e => (string)e.Attribute(Xaml + "Key")));
        }

        [Fact]
        public void BothDictionaries_HoldEveryKeyTheCodeReads()
        {
            string src = SrcDir();
            var dicts = new Dictionary<string, HashSet<string>>
            {
                { "zh-CN", Keys(Path.Combine(src, "language", "zh-CN.xaml")) },
                { "en-US", Keys(Path.Combine(src, "language", "en-US.xaml")) },
            };
            // A key's group is its text before the first dot, e.g. "Parameter" for
            // "Parameter.PileForm.Circle"; a key without a dot is its own group. Only literals in
            // a known group are considered further down.
            var groups = new HashSet<string>(dicts.Values.SelectMany(k => k).Select(k => k.Split('.')[0]));
            var needed = new HashSet<string>();
            var families = new HashSet<string>();

            foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
            {
                string code = File.ReadAllText(file);
                // Captures a literal argument, e.g. FromResourceDictionary( "ProfileNum" ) yields
                // ProfileNum; spaces inside the parentheses are allowed.
                foreach (Match m in Regex.Matches(code, "FromResourceDictionary\\(\\s*\"([^\"]+)\"\\s*\\)"))
                {
                    needed.Add(m.Groups[1].Value);
                }
                // 键由变量或拼接给出时（如 "CReportContents.ReportHeader" + 序号、字符串数组），取文件中同组的键名字面量
                if (!Regex.IsMatch(code, "FromResourceDictionary\\(\\s*[^\"\\s)]"))
                {
                    // Files where every call passes a literal skip the wider scan, so their
                    // unrelated dotted strings are not demanded as keys.
                    continue;
                }
                // Matches quoted dotted names such as "WDisplaySetting.WaterfallWaveMode.Line":
                // the first part starts with a letter, and every part may hold word characters and
                // hyphens.
                foreach (Match m in Regex.Matches(code, "\"([A-Za-z][\\w\\-]*(\\.[\\w\\-]+)+)\""))
                {
                    string lit = m.Groups[1].Value;
                    if (!groups.Contains(lit.Split('.')[0]))
                    {
                        continue;
                    }
                    // A literal is a family prefix when prefix + "1" is a key in either
                    // dictionary, e.g. "CReportContents.ReportDefaultHeader" with
                    // "CReportContents.ReportDefaultHeader1"; the bare prefix itself is then not
                    // required.
                    if (dicts.Values.Any(k => k.Contains(lit + "1")))
                    {
                        families.Add(lit);
                    }
                    else
                    {
                        needed.Add(lit);
                    }
                }
            }
            foreach (string file in Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories))
            {
                foreach (Match m in Regex.Matches(File.ReadAllText(file), "\\{DynamicResource\\s+([^}\\s]+)\\s*\\}"))
                {
                    needed.Add(m.Groups[1].Value);
                }
            }

            // These guard the scan itself: if a regex stopped matching, needed would shrink and
            // the missing-key check below would pass with nothing to check.
            Assert.Contains("Parameter.PileForm.Circle", needed);
            Assert.Contains("WDisplaySetting.WaterfallWaveMode.Line", needed);
            Assert.Contains("ProfileNum", needed);
            Assert.Contains("CReportContents.ReportDefaultHeader", families);

            var missing = new List<string>();
            foreach (var d in dicts)
            {
                missing.AddRange(needed.Where(k => !d.Value.Contains(k)).Select(k => d.Key + ": " + k));
                foreach (string prefix in families)
                {
                    // 序号从 1 起连续，两种语言的个数相同
                    int n = d.Value.Count(k => Regex.IsMatch(k, "^" + Regex.Escape(prefix) + "\\d+$"));
                    // other is the largest count of numbered keys for this prefix over both
                    // dictionaries, so every number from 1 to other that this dictionary lacks is
                    // reported, whether it is a gap or the tail of a shorter list.
                    int other = dicts.Values.Max(k => k.Count(x => Regex.IsMatch(x, "^" + Regex.Escape(prefix) + "\\d+$")));
                    for (int i = 1; i <= other; i++)
                    {
                        if (!d.Value.Contains(prefix + i))
                        {
                            missing.Add(d.Key + ": " + prefix + i);
                        }
                    }
                }
            }
            // Misses are collected first, so one run lists every absent key as "language: key".
            Assert.Empty(missing);
        }
    }
}
