// Part of the sharpPDF stand-in: lets PDFsharp find a font file for "Arial" on this machine (Arial
// itself where installed, else a metric-compatible or plain sans font of the system).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace sharpPDF
{
    internal class SystemFontResolver : IFontResolver
    {
        private static readonly string[][] Candidates =
        {
            new[] { "arial.ttf", "LiberationSans-Regular.ttf", "DejaVuSans.ttf" },
            new[] { "arialbd.ttf", "LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf" },
            new[] { "ariali.ttf", "LiberationSans-Italic.ttf", "DejaVuSans-Oblique.ttf" },
            new[] { "arialbi.ttf", "LiberationSans-BoldItalic.ttf", "DejaVuSans-BoldOblique.ttf" }
        };

        private static List<string> mFiles;

        internal static void Register()
        {
            if (GlobalFontSettings.FontResolver == null && GlobalFontSettings.FallbackFontResolver == null)
            {
                GlobalFontSettings.FallbackFontResolver = new SystemFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            foreach (string name in Candidates[(bold ? 1 : 0) + (italic ? 2 : 0)])
            {
                string file = fontFiles().FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));

                if (file != null)
                {
                    return new FontResolverInfo(file);
                }
            }

            return italic || bold ? ResolveTypeface(familyName, false, false) : null;
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        private static List<string> fontFiles()
        {
            if (mFiles == null)
            {
                mFiles = new List<string>();
                string[] folders = { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };

                foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
                {
                    mFiles.AddRange(Directory.GetFiles(folder, "*.ttf", SearchOption.AllDirectories));
                }
            }

            return mFiles;
        }
    }
}
