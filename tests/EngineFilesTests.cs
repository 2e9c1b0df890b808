using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// CompUtil's character classes and the small engine-facing behaviours (GFPS, TestingRigidbodyCS).
[Collection("Engine")]
public class EngineFilesTests
{
	// SAWordFilter matches on lowercased text: a Latin match continues over lowercase ASCII only,
	// so capitals never reach it and dots or accents in "b.a.d" are skippable characters.
	[Fact]
	public void AlphabeticIsLowercaseAsciiOnly()
	{
		Assert.True("BaD".ToLower().All(CompUtil.IsAlphabetic));
		Assert.False(CompUtil.IsAlphabetic('B'));
		Assert.False(CompUtil.IsAlphabetic('.'));
		Assert.False(CompUtil.IsAlphabetic('é'));
		Assert.False(CompUtil.IsAlphabetic('가'));
	}

	// A Hangul match continues over syllables; nicknames reject standalone (compatibility) jamo.
	[Fact]
	public void HangulSyllablesAndJamoAreSeparateClasses()
	{
		Assert.True(CompUtil.IsHangul('가') && CompUtil.IsHangul('힣'));
		Assert.False(CompUtil.IsJamo('가'));
		Assert.True(CompUtil.IsJamo('ㄱ') && CompUtil.IsJamo('ㅏ'));
		Assert.False(CompUtil.IsHangul('ㄱ'));
		Assert.True(CompUtil.IsHangulJamo('\u1100'));
		Assert.False(CompUtil.IsHangul('\u1100') || CompUtil.IsJamo('\u1100'));
		Assert.False(CompUtil.IsHangul('a'));
	}

	[Fact]
	public void PunctuationAndSymbolCoversAsciiSymbolsAndLatin1Range()
	{
		Assert.True(" !/:@[`{~".All(CompUtil.IsPunctuationAndSymbol));
		Assert.True(CompUtil.IsPunctuationAndSymbol('\u00A0') && CompUtil.IsPunctuationAndSymbol('\u00BF'));
		Assert.DoesNotContain("aZ09가\u00C0", CompUtil.IsPunctuationAndSymbol);
	}

	// One counter survives scene loads and publishes the frames of each full second.
	[Fact]
	public void FpsCounterIsSingleAndSurvivesSceneLoad()
	{
		Engine.Reset();
		Engine.SceneMap = s => "GGPS";
		GFPS fps = GFPS.Create();
		Assert.Same(fps, GFPS.Create());
		Engine.Frame();
		SceneManager.LoadScene("Next");
		Engine.Frame();
		Assert.Equal("Next", SceneManager.GetActiveScene().name);
		Assert.True(fps != null);
		Engine.Run(1.3f);
		Assert.InRange(fps.fps, 1, 70);
		Engine.Reset();
	}

	// The ball turns -90 degrees about z in the first second, then moves toward (2,0,7) in the next.
	[Fact]
	public void RigidbodyTestRotatesThenMovesTheBall()
	{
		Engine.Reset();
		var ball = new GameObject("Sphere1");
		new GameObject("Test").AddComponent<TestingRigidbodyCS>();
		Engine.Run(1.5f);
		Assert.Equal(270f, ball.transform.rotation.eulerAngles.z, 1);
		Vector3 p = ball.transform.position;
		Assert.InRange(p.z, 0.5f, 6.9f);
		Assert.InRange(p.x / p.z, 2f / 7f - 0.01f, 2f / 7f + 0.01f);
		Engine.Reset();
	}
}
