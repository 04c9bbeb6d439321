// Stand-in for Microsoft.Office.Interop.Word (Word itself, a host program that cannot run here): a
// plain in-memory document of text with the members ShMSOffice calls, so its code runs. No Word
// file format is read or written.
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public Application()
        {
            ActiveDocument = new Document();
            ActiveWindow = new Window(ActiveDocument);
            ActiveDocument.Window = ActiveWindow;
        }

        public Document ActiveDocument { get; }
        public Window ActiveWindow { get; }
    }

    public class Document
    {
        internal readonly StringBuilder Text = new StringBuilder();
        internal Window Window;

        public Document()
        {
            Hyperlinks = new Hyperlinks(this);
        }

        public Hyperlinks Hyperlinks { get; }

        public Range Range(object Start = null, object End = null)
        {
            int start = Start is int s ? s : 0;
            int end = End is int e ? e : Text.Length;
            return new Range(this, start, end);
        }
    }

    public class Window
    {
        internal Window(Document document)
        {
            Selection = new Selection(document);
        }

        public Selection Selection { get; }
    }

    public class Range
    {
        internal readonly Document Document;

        internal Range(Document document, int start, int end)
        {
            Document = document;
            Start = start;
            End = end;
            Find = new Find(this);
        }

        public int Start { get; internal set; }
        public int End { get; internal set; }
        public Find Find { get; }

        public string Text
        {
            get { return Document.Text.ToString(Start, End - Start); }
            set
            {
                Document.Text.Remove(Start, End - Start).Insert(Start, value ?? "");
                End = Start + (value ?? "").Length;
            }
        }

        public void Select()
        {
            Document.Window.Selection.Start = Start;
            Document.Window.Selection.End = End;
        }
    }

    public class Selection : Range
    {
        internal Selection(Document document) : base(document, 0, 0)
        {
        }

        public void InsertAfter(string Text)
        {
            Document.Text.Insert(End, Text);
            End += Text.Length;
        }
    }

    /// <summary>
    /// Execute finds FindText from the range's start on; a match moves the range onto it. With a
    /// replacement text (10th argument) and Replace 1 (one) or 2 (all), matches are replaced.
    /// </summary>
    public class Find
    {
        private readonly Range mRange;

        internal Find(Range range)
        {
            mRange = range;
        }

        public bool Execute(object FindText = null, object MatchCase = null, object MatchWholeWord = null, object MatchWildcards = null,
            object MatchSoundsLike = null, object MatchAllWordForms = null, object Forward = null, object Wrap = null, object Format = null,
            object ReplaceWith = null, object Replace = null, object MatchKashida = null, object MatchDiacritics = null,
            object MatchAlefHamza = null, object MatchControl = null)
        {
            string find = FindText as string;
            StringBuilder text = mRange.Document.Text;

            if (string.IsNullOrEmpty(find))
            {
                return false;
            }

            // MatchCase, MatchWholeWord, MatchWildcards and Wrap are ignored. The search is always
            // ordinal and case-sensitive, whereas Word honors these options.
            int at = text.ToString().IndexOf(find, mRange.Start, System.StringComparison.Ordinal);

            if (at < 0)
            {
                return false;
            }

            mRange.Start = at;
            mRange.End = at + find.Length;

            int replace = Replace is int r ? r : 0;

            if (ReplaceWith is string replaceWith && replace > 0)
            {
                do
                {
                    text.Remove(at, find.Length).Insert(at, replaceWith);
                    mRange.End = at + replaceWith.Length;
                    at = text.ToString().IndexOf(find, at + replaceWith.Length, System.StringComparison.Ordinal);
                }
                while (replace == 2 && at >= 0);
            }

            return true;
        }
    }

    public class Hyperlink
    {
        public string Address { get; internal set; }
        public string TextToDisplay { get; internal set; }
    }

    /// <summary>
    /// Add puts TextToDisplay in place of the anchor's text and records the link.
    /// </summary>
    public class Hyperlinks : List<Hyperlink>
    {
        private readonly Document mDocument;

        internal Hyperlinks(Document document)
        {
            mDocument = document;
        }

        public Hyperlink Add(object Anchor, ref object Address, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null)
        {
            return Add(Anchor, Address, SubAddress, ScreenTip, TextToDisplay);
        }

        public Hyperlink Add(object Anchor, object Address, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null)
        {
            Range anchor = (Range)Anchor;
            Hyperlink link = new Hyperlink { Address = Address?.ToString(), TextToDisplay = TextToDisplay as string ?? anchor.Text };

            // Only the text changes here, while Word inserts a HYPERLINK field at the anchor.
            anchor.Text = link.TextToDisplay;
            base.Add(link);
            return link;
        }
    }
}
