/*
 * Restricts what may be typed into TextBoxes. Each box's Tag stores a ValidationInfo, and KeyUp
 * and Leave handlers strip disallowed characters and enforce required fields. Allowed sets are
 * comma-separated lists with ranges such as "a-z", expanded by makeCheckArray into a flat char
 * array. A straight apostrophe is treated as ’ throughout: the lists map it and text is rewritten
 * before checking. Background colours mark required, optional and read-only fields.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;

namespace JalvaVel
{
	/// <summary>
	/// Summary description for FennolioValidateText.
	/// </summary>
	public class FennolioValidateText
	{
		/// <summary>
		/// List format: characters separated by commas, "x-y" for a range, a doubled comma for a
		/// literal comma, and a '-' that follows a comma for a literal hyphen.
		/// </summary>
		public const string allCommentsStr = "a-z,A-Z,0-9,\",/,\\,+,-,"+("±")+",½,¼,°,=,_,(,),{,},[,],<,>,*,&,%,$,"+"£"+","+"€"+","+"¥"+",#,@,!,:,;,"+"’"+",',`,"+"´"+","+"“"+","+"”"+",., ,,,?,|,"+"ß"+","+"ê"+","+"é"+","+"ë"+","+"è"+","+"ê"+","+"É"+","+"â"+","+"ä"+","+"à"+","+"å"+","+"Ä"+","+"ô"+","+"ö"+","+"ò"+","+"Å"+","+"á"+","+"ó"+","+"ú"+","+"û"+","+"ù"+","+"ü"+","+"Ö"+","+"Ü";
		public const string allNamesStr = "a-z,A-Z,0-9,&, ,"+"’"+",`,"+"´"+",',.,-,+,(,),/,"+"ß"+","+"ê"+","+"é"+","+"ë"+","+"è"+","+"ê"+","+"â"+","+"ä"+","+"à"+","+"å"+","+"Ä"+","+"ô"+","+"ö"+","+"ò"+","+"Å"+","+"á"+","+"ó"+","+"ú"+","+"û"+","+"ù"+","+"ü"+","+"Ö"+","+"Ü";
		public const string allAddressStr = "a-z,A-Z,0-9, ,,,"+"’"+",`,"+"´"+",',(,),.,#,:,/,"+"ß"+","+"ê"+","+"é"+","+"ë"+","+"è"+","+"ê"+","+"â"+","+"ä"+","+"à"+","+"å"+","+"Ä"+","+"ô"+","+"ö"+","+"ò"+","+"Å"+","+"á"+","+"ó"+","+"ú"+","+"û"+","+"ù"+","+"ü"+","+"Ö"+","+"Ü";
		public const string allEmailsStr = "a-z,A-Z,0-9,.,&,@,_,;,-";
		public const string allPasswordsStr = "a-z,A-Z,0-9,_";
		public const string allURLStr = "a-z,A-Z,_,+,\\,0-9,-,?,:,/,=,.,#,%,&,~";
		public const string allTelStr = "0-9,(,),-, ,+";
		public const string allNumberStr = "0-9";
		public const string allDoubleStr = "0-9,.";
		/// <summary>
		/// Stored in a TextBox's Tag by initialise and read back by doValidations on every key
		/// release and whenever focus leaves the box.
		/// </summary>
		public struct ValidationInfo
		{
			public char[] mValidChars;
			public int mMaxLength;
			public bool mAllowEmpty;
		}
		public static Color BackcolorEnforced = Color.PowderBlue;
		public static Color BackcolorUnenforced = Color.GhostWhite;
		public static Color BackcolorReadonly = Color.LightGray;
		public static Color BackcolorUserFields = Color.Ivory;
		private const int thisStructID = 1212; 

		public FennolioValidateText()
		{
		}


		/// <summary>
		/// Colour follows Enabled: a disabled box is grey; an enabled one is powder blue when
		/// required and ghost white when it may be empty.
		/// </summary>
		public static void showEnabled(TextBox textBox, bool allowEmpty)
		{
			if (textBox.Enabled) 
			{
				if (allowEmpty) 
				{
					textBox.BackColor = FennolioValidateText.BackcolorUnenforced;
				}
				else 
				{
					textBox.BackColor = FennolioValidateText.BackcolorEnforced;
				}
			}
			else 
			{
				textBox.BackColor = FennolioValidateText.BackcolorReadonly;
			}
		}


		/// <summary>
		/// Same colours as showEnabled, but chosen by ReadOnly; initialise uses this one.
		/// </summary>
		public static void showReadOnly(TextBox textBox, bool allowEmpty)
		{
			if (!textBox.ReadOnly) 
			{
				if (allowEmpty) 
				{
					textBox.BackColor = FennolioValidateText.BackcolorUnenforced;
				}
				else 
				{
					textBox.BackColor = FennolioValidateText.BackcolorEnforced;
				}
			}
			else 
			{
				textBox.BackColor = FennolioValidateText.BackcolorReadonly;
			}
		}


		/// <summary>
		/// Limits the length only; any of the characters of a comment may be typed and the box may
		/// stay empty.
		/// </summary>
		public static bool initialise(TextBox textBox, int maxLength)
		{
			return initialise(textBox, maxLength, allCommentsStr, true);
		}

		/// <summary>
		/// The Tag doubles as a marker. A box that already carries a Tag is painted red with a
		/// warning and gets no handlers, so a second call cannot attach them twice.
		/// </summary>
		public static bool initialise(TextBox textBox, int maxLength, string checkString, bool allowEmpty)
		{
			// Multiline boxes take Enter as a newline, and CR/LF are added to their allowed set.
			textBox.AcceptsReturn = textBox.Multiline;
			textBox.MaxLength = maxLength;

			FennolioValidateText.showReadOnly(textBox, allowEmpty);

			if (textBox.Tag != null) 
			{
				FennolioValidateText.showTagOverwritten(textBox);
				return false;
			}

			FennolioValidateText.ValidationInfo v = new FennolioValidateText.ValidationInfo();
			v.mAllowEmpty = allowEmpty;
			v.mMaxLength = maxLength;
			v.mValidChars = FennolioValidateText.makeCheckArray(checkString, textBox.AcceptsReturn);
			textBox.Tag = v;

			if (v.mValidChars != null) 
			{
				textBox.KeyUp += new KeyEventHandler(FennolioValidateText.textBox_KeyUp);
				textBox.Leave += new EventHandler(FennolioValidateText.textBox_Leave);
			}
			return true;
		}

		
		/// <summary>
		/// Checks a string without a TextBox; an empty source passes. Example: "O'Neil" against
		/// allNamesStr becomes "O’Neil" and passes because ’ is in the list.
		/// </summary>
		public static bool validateText(string sourceString, string checkString)
		{
			char[] validChars	=  makeCheckArray(checkString, false);
			
			if (sourceString.IndexOf("'") >= 0)
				sourceString	= sourceString.Replace("'", "’");
			
			foreach (char c in sourceString.ToCharArray())
			{
				if (!checkCheckArray(c, validChars)) 
				{
					return false;
				}
			}
			
			return true;
		}
		
		
		private static void showTagOverwritten(TextBox textBox)
		{
			textBox.Text = "Tag is in use or overwritten !";
			textBox.BackColor = Color.Red;
		}


		/// <summary>
		/// Trace for "a-z,_": 'a' is added, the '-' adds 'a' through 'y', then 'z' is added; the
		/// comma after 'z' is skipped and '_' is added. The duplicate 'a' does not affect lookups.
		/// </summary>
		private static char[] makeCheckArray(string checkStr, bool allowCR)
		{
			string checkList = "";
			char[] tCheckArray = null;
			checkList = "";
			tCheckArray = checkStr.ToCharArray();
			for (int charIndex = 0; charIndex < tCheckArray.Length; charIndex++) {
				// A hyphen at the start or right after a comma fails this test and is kept as a
				// literal character.
				if ((tCheckArray[charIndex] == '-') && (charIndex > 0) && (tCheckArray[charIndex - 1] != ','))
				{
					for (char c = tCheckArray[charIndex - 1]; c < tCheckArray[charIndex + 1]; c++) 
                    {
						checkList = checkList + c;
					}
				}
				else if ((tCheckArray[charIndex] == ',') && (charIndex > 0) && (tCheckArray[charIndex - 1] != ',')) 
				{
				}
				else if (tCheckArray[charIndex] == '\'') 
				{
                    checkList = checkList + "’";
				}
				else 
				{
					checkList = checkList + tCheckArray[charIndex];
				}
			}
			// The two placeholder spaces are overwritten with CR and LF so multiline text may
			// contain line breaks.
			if (allowCR) 
			{
				checkList = checkList + "  ";
				char[] result = checkList.ToCharArray();
				result[result.Length - 2] = '\r';
				result[result.Length - 1] = '\n';
				return result;
			}
			else 
			{
				return checkList.ToCharArray();
			}
		}


		/// <summary>
		/// Linear search over the array; with an empty array every character is rejected.
		/// </summary>
		private static bool checkCheckArray(char c, char[] validChars)
		{
			for (int charIndex = 0; charIndex < validChars.Length; charIndex++) 
			{
				if (validChars[charIndex].ToString() == c.ToString()) 
				{
					return true;
				}
			}
			return false;
		}


		private static bool doValidations(TextBox txtBox)
		{
			FennolioValidateText.ValidationInfo v;
		
			// The Tag must still hold a ValidationInfo; anything else is reported in the box
			// itself and the text counts as invalid.
			if ( (txtBox.Tag == null) 
				|| (txtBox.Tag.GetType() != typeof(FennolioValidateText.ValidationInfo)) ) 
			{
				FennolioValidateText.showTagOverwritten(txtBox);
				return false;
			}

			v = (FennolioValidateText.ValidationInfo) txtBox.Tag;
			if (txtBox.Text.Length > 0) 
			{
				char[] tTextArray;
				int tCaretPos;
				bool charRemoved = false;
				// The caret is saved because assigning Text resets it.
				tCaretPos = txtBox.SelectionStart;

				if (txtBox.Text.IndexOf("'")	>= 0)
				{
					txtBox.Text				= txtBox.Text.Replace("'","’");
					txtBox.SelectionStart	= tCaretPos;
				}
				tTextArray = txtBox.Text.ToCharArray();
				
				for (int charsIndex = 0; charsIndex < tTextArray.Length; charsIndex++) 
				{
					// Replace removes every occurrence of a bad character at once, e.g. "ab$c$"
					// becomes "abc".
					if (!FennolioValidateText.checkCheckArray(tTextArray[charsIndex], v.mValidChars))
					{
						charRemoved = true;
						txtBox.Text = txtBox.Text.Replace(tTextArray[charsIndex].ToString(),"");
					}
				}
				
				if (charRemoved)
				{
					// Moving the caret back one place matches deleting a single just-typed
					// character; the position is clamped at zero.
					txtBox.SelectionStart = tCaretPos > 0 ? tCaretPos - 1 : 0;
				}
			}

			// An empty required box takes the focus back, so the user is held in the field.
			if ((txtBox.Text.Length <= 0) && (!v.mAllowEmpty)) 
			{
				txtBox.SelectionStart = 0;
				txtBox.Focus();
				txtBox.Select();
				return false;
			}

			return true;
		}


		/// <summary>
		/// On KeyUp the character is already in the text, so an invalid one appears briefly and is
		/// then removed.
		/// </summary>
		private static void textBox_KeyUp(object sender, KeyEventArgs e) 
		{
			doValidations((TextBox) sender);
		}


		private static void textBox_Leave(object sender, EventArgs e) 
		{
			doValidations((TextBox) sender);
		}


		public static string VerifyEmail(string pEmail)
		{
            if (string.IsNullOrEmpty(pEmail))
                return "";

            const string expression		= @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])?@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";

		    // Returns the address unchanged when it matches and an empty string otherwise, so
		    // callers test for "".
		    if (Regex.IsMatch(pEmail, expression))
            {
		        return pEmail;
		    }
		    return "";
		}
	}
}
