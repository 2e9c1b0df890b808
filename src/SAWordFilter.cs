/*
 * Censors text against a character trie built in the static constructor from two resource word
 * lists: banned words, and exception words whose new nodes carry an exception flag. Filter and
 * TryGetFilter walk a lower-cased copy one position at a time. _Compare returns a positive length
 * for a banned match, which _Replace masks in the original text; a negative length for an
 * exception match, which is skipped unmasked; or 0 to advance one character. HasBadWord uses a
 * stricter exact walk, and IsValidNickname checks characters only.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

static public class SAWordFilter
{

    #region 변수 - Property
    static SAWordFilter()
    {
        m_ndRoot    = new Node();
        chReplace   = '*'; //< Default
        _LoadFilterList();
    }

    static private Node m_ndRoot    { get; set; }

    static public char chReplace { private get; set; }
    
    #endregion 변수 - Property

    #region 함수 - public

	static public string Filter(string text)
	{
        string str          = text.ToLower();
        int    nPosition    = 0;

        bool	isBadWord       = false;

        while (str.Length > nPosition)
        {
            int nLength = _Compare(str.Substring(nPosition, str.Length - nPosition), out isBadWord);
            if (nLength > 0)
            {
                text = _Replace(text, nPosition, nLength);
                nPosition += nLength;
            }
            else if (nLength < 0)
            {
                // For an exception match such as -3, the whole exception word is stepped over, so
                // no banned word starting inside it is masked.
                nPosition += Mathf.Abs(nLength);
            }
            else
            {
                ++nPosition;
            }
        }
		
        return text;
	}

	static public bool HasBadWord(string word)
    {
        string str = word.ToLower();
        for (int i = 0; i < str.Length; ++i)
        {
            int nLength = _CompareSimple(str.Substring(i, str.Length - i));
            if (nLength > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rejects whitespace, compatibility jamo and anything Char.IsLetterOrDigit refuses; an empty
    /// nickname returns true.
    /// </summary>
    static public bool IsValidNickname(string nickname)
    {
        for (int i = 0, count = nickname.Length; i < count; ++i)
        {
            char ch = nickname[i];
            if (Char.IsWhiteSpace(ch) || CompUtil.IsJamo(ch) || !Char.IsLetterOrDigit(ch))
            {
                return false;
            }
        }

        return true;
    }


	static public bool TryGetFilter(ref string text)
	{
        string str = text.ToLower();
        int nPosition = 0;
        bool isFilter = false;

        bool isBadWord = false;

        while (str.Length > nPosition)
        {
            int nLength = _Compare(str.Substring(nPosition, str.Length - nPosition), out isBadWord);
            // An ambiguous match ends the call at once: the whole text becomes a single "*" and
            // true is returned.
            if (isBadWord)
            {
                text = "*";
                return isFilter = true;
            }
            if (nLength > 0)
            {
                isFilter = true;

                text = _Replace(text, nPosition, nLength);
                nPosition += nLength;
            }
            else if (nLength < 0)
            {
                // (~n)+1 is two's-complement negation, so -3 advances 3, the same step Filter
                // takes with Mathf.Abs.
                nPosition +=  (~nLength) + 1;
            }
            else
            {
                ++nPosition;
            }
        }

		return isFilter;
	}

	/// <summary>
	/// Inserts one lower-cased word one character at a time; the exception flag lands only on nodes
	/// this call creates, so prefix nodes made by an earlier word keep their flag.
	/// </summary>
	static public void Add(string word, bool isException = false)
	{
        if (string.IsNullOrEmpty(word)) return;

		string str     = word.ToLower();
		Node   ndCurr  = m_ndRoot;
		for (int i = 0, count = str.Length; i < count; ++i)
        {
            if (ndCurr != null)
            {
				ndCurr = ndCurr.AddChild(str[i], ndCurr, isException);
            }
		}

        if (ndCurr != null)
        {
            ndCurr.isLeaf = true;
        }
	}


    #endregion 함수 - public

    #region 함수 - private

    /// <summary>
    /// An exact trie walk with no skipping that returns the longest leaf length from the start of
    /// text, or 0; it reads isLeaf only, so exception words count too.
    /// </summary>
    static private int _CompareSimple(string text)
    {
        Node ndCurr = m_ndRoot;
        int nLength = 0;

        for (int i = 0, count = text.Length; i < count; ++i)
        {
            ndCurr = ndCurr.FindChild(text[i]);
            if (ndCurr == null)
            {
                return nLength;
            }
            if (ndCurr.isLeaf)
            {
                nLength = i + 1;
            }
        }

        return nLength;
    }

	/// <summary>
	/// When a character has no child, the walk stays on the last matched node and counts the
	/// character as filler. If text[0] is a lowercase ASCII letter, non-letters are skipped and a
	/// letter is skipped only if it repeats the last matched one; a Hangul start works the same way
	/// with Hangul; any other start skips everything. Filler counts in the length, so with "bad"
	/// listed, both "b-ad" and "baad" return 4.
	/// </summary>
	static private int _Compare(string text, out bool isAmbiguous)
	{
		char ch = text[0];
        isAmbiguous = false;
		if (m_ndRoot.FindChild(ch) == null)
        {
            return 0;
        }

        int		nLength       = 0;
        int     nError        = 0;
		int		nCurr         = 0;
        char    chAmbiguous   = '\0';
        bool    isException   = false;
        bool    isPathException = false;
        bool    isHangul      = false;

		Node ndCurr   = m_ndRoot;
        Node ndPrev   = ndCurr;
		Queue<char> textQueue = new Queue<char>(text.ToCharArray());

		while (textQueue.Count > 0)
		{
            chAmbiguous = textQueue.Dequeue();
			ndCurr      = ndCurr.FindChild(chAmbiguous);
            if (ndCurr == null)
            {
                if (CompUtil.IsAlphabetic(ch))
			    {
                    // Records whether this filler is a Hangul syllable; the next leaf copies it
                    // into isAmbiguous, so a Latin word padded with Hangul is flagged.
                    isHangul = CompUtil.IsHangul(chAmbiguous);
                    if (!CompUtil.IsAlphabetic(chAmbiguous)) // check contain alphabet
				    {
					    ndCurr = ndPrev;
                        ++nCurr;
					}
                    else
                    {
                        // A letter that neither continues the word nor repeats the previous one
                        // ends the match at the longest leaf so far.
                        if (ndPrev.value != chAmbiguous)
                        {
                            return isException ? -nLength : nLength;
                        }

                        ndCurr = ndPrev;
                        ++nCurr;
                    }
                }
                else if (CompUtil.IsHangul(ch))
                {
                    if (!CompUtil.IsHangul(chAmbiguous)) // check contain hangul
				    {
					    ndCurr = ndPrev;
                        ++nCurr;
					}
					else
					{
						if (ndPrev.value != chAmbiguous)
						{
							return isException ? -nLength : nLength;
						}

						ndCurr = ndPrev;
						++nCurr;
					}
                }
                else
                {
                    // For other first characters, such as digits, every unmatched character is
                    // skipped until the text ends.
                    ndCurr = ndPrev;
                    ++nCurr;
                }

            }
            else
            {
                ndPrev = ndCurr;

                // Once any node on the path is flagged, every later leaf on this walk counts as an
                // exception match.
                if (ndCurr.isException)
                {
                    isPathException = true;
                }

                if (ndCurr.isLeaf)
                {
                    isAmbiguous = isHangul;
                    isException = isPathException;
                    nLength = nCurr + 1;
                }

                ++nCurr;
				
            }
		}

        // An exception node on the path up to the longest leaf makes the match an exception,
        // returned as a negative length.
        return isException ? -nLength : nLength;
	}

	/// <summary>
	/// Overwrites count characters from start with chReplace; text must be at least start + count
	/// long, or the array index throws.
	/// </summary>
	static private string _Replace(string text, int start, int count)
	{
        char[] chArr = text.ToCharArray();
		for (int i = start, count2 = start + count; i < count2; ++i)
        {
            chArr[i] = chReplace;
        }
        return new string(chArr);
	}

    /// <summary>
    /// The first passCount positions become '\0' and the rest chReplace, so start 0, count 4 and
    /// passCount 1 on "abcd" give "\0***", which _ResizeWithoutNull turns into "***".
    /// </summary>
    static private string _Replace(string text, int start, int count, int passCount)
    {
        char[] chArr    = text.ToCharArray();
        int    nCount   = passCount;
        for (int i = start, count2 = start + count; i < count2; ++i)
        {
			if (0 < nCount-- )
            {
                chArr[i] = '\0';
            }
            else
            {
                chArr[i] = chReplace;
            }
        }
        return new string(chArr);
    }

    static private void _ResizeWithoutNull(ref string stringContainedNull)
    {
        stringContainedNull = stringContainedNull.Replace("\0", string.Empty);
    }

    static private void _LoadFilterList()
    {
        // Banned words load first, so exception words that share their prefixes are flagged only
        // on the nodes they add.
        _LoadCSV("CensoredWords_KR", false, '\r', '\n');
        _LoadCSV("ExceptionWords_KR", true, '\r', '\n');
    }

	/// <summary>
	/// Splits the resource text on '\r' and strips a leading '\n' so CRLF lines become bare words,
	/// and Add drops empty lines. A missing asset throws inside the try, the catch swallows it, and
	/// nothing is added.
	/// </summary>
	static private void _LoadCSV(string csvPath, bool isException, char splitChar = '\r', char trimChar = '\n')
	{
	    string[] arrString = null;
		try
		{
			TextAsset txtAsset = Resources.Load( "CSV/" + csvPath) as TextAsset;
            arrString = txtAsset.text.Split(splitChar);
            for (int i = 0, count = arrString.Length; i < count; ++i)
            {
                 arrString[i] = arrString[i].TrimStart(trimChar);
            }
		} catch (Exception)
		{
		
		}

		if (arrString == null)
		{
			return;
		}
	
		for (int i = 0, count = arrString.Length; i < count; ++i) {
			Add (arrString [i], isException);
		}
	}

	#endregion 함수 - private

    #region 트리 클래스
	sealed class Node
	{
		public Node() : this('\0', null) { }

        public Node(char value, Node parent, bool isException = false)
		{
			m_chValue	    = value;
			m_ndParent      = parent;
			m_ndChildren    = new Dictionary<char, Node>();
			isLeaf          = false;
            this.isException = isException;
		}

		#region 변수 - Property

        public Node		            parent      { get { return m_ndParent; } }
        public char		            value       { get { return m_chValue; } }
        public bool                 isException { get; set; }
        public bool                 isLeaf      { get; set; }
        public bool                 hasChild    { get { return m_ndChildren.Count > 0; } }
        /// <summary>
        /// Counts parents up to the root, which is depth 0, recursing on every access.
        /// </summary>
        public int                  depth       { get { if (m_ndParent == null) return 0; else return m_ndParent.depth + 1; } }

        private char                m_chValue;
        private Node                m_ndParent;
		private Dictionary<char, Node> m_ndChildren;

		#endregion 변수 - property
		#region 함수 - public

        /// <summary>
        /// Returns any existing child for value unchanged, ignoring parent and isException; only a
        /// newly created child takes them.
        /// </summary>
        public Node AddChild(char value, Node parent, bool isException = false)
        {
            Node child = FindChild(value);
            if (child == null)
            {
                child = new Node(value, parent, isException);
                m_ndChildren.Add(value, child);
            }

            return child;
        }

        public Node FindChild(char key)
        {
            Node child = null;
            if (m_ndChildren.TryGetValue(key, out child))
            {
                return child;
            }

            return null;
        }

        public bool Contains(char key)
        {
            return m_ndChildren.ContainsKey(key);
        }

		#endregion 함수 - public
    }
    #endregion 트리 클래스
}
