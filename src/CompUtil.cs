/*
 * Static character classifiers: some forward to System.Char, and others test fixed Unicode ranges
 * for Hangul syllables, conjoining and compatibility jamo, lowercase ASCII, and ASCII or Latin-1
 * punctuation and symbols.
 */
using System;

public static class CompUtil
{
    public static bool IsWhiteSpace(char c)
    {
        return Char.IsWhiteSpace(c);
    }
    public static bool IsDigit(char c)
    {
        return Char.IsDigit(c);
    }

    public static bool IsNumber(char c)
    {
        return Char.IsNumber(c);
    }

    public static bool IsHangulJamo(char c)
    {
		return 0x1100 <= c && c <= 0x11FF;
    }

	// 한글
	public static bool IsHangul(char c)
	{
        return 0xAC00 <= c && c <= 0xD7AF;
	}

    /// <summary>
    /// Only lowercase ASCII passes, so 'A' returns false and callers lower-case text first.
    /// </summary>
    public static bool IsAlphabetic(char c)
    {
        return 'a' <= c && c <= 'z';
    }

    public static bool IsPunctuation(char c)
    {
        return Char.IsPunctuation(c);
    }

    public static bool IsJamo(char c)
    {
        return (0x3130 <= c && c <= 0x318F);
    }

    // 특수기호
    public static bool IsPunctuationAndSymbol(char c)
    {
        // Digits and ASCII letters fall in the gaps between these ranges, so every other printable
        // ASCII character, space included, counts.
        return (' ' <= c && c <= '/')
            || (':' <= c && c <= '@')
            || ('[' <= c && c <= '`')
            || ('{' <= c && c <= '~')
            || (0xA0 <= c && c <= 0xBF);
    }
}
