/*
 * Plays the game through Game.Command and Engine, as the start does, and checks what the layout
 * and the stub physics make of it: beam ends and directions, mirror turns, wins, scene changes and
 * UI text. Every test begins with Engine.Start, directly or through Play.Level, because objects,
 * routines and time live in Engine's static fields and would otherwise carry over from the test
 * before. Results are read from the status string that Command returns or from the DrawLine and
 * LineRenderer components left in the scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's objects and engine are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	// Starts the game and skips with Return to the level, whose beam is then sent.
	public static string Level(int level)
	{
		Engine.Start(Game.Scenes);
		for (int i = 0; i < level; i++)
		{
			Game.Command("key Return");
		}
		// The wait runs ten 0.02 s frames: the scene chosen by the last Return loads at the end of
		// its frame, and its behaviours' Start runs only in a later one, so the beams are sent
		// before the test reads them.
		return Game.Command("wait 0.2");
	}

	public static DrawLine[] Beams(Color color) => Object.FindObjectsOfType<DrawLine>().Where(b => b.color == color).ToArray();

	public static Vector3 Point(DrawLine beam, int index) => beam.GetComponent<LineRenderer>().GetPosition(index);

	public static void Near(float x, float y, Vector3 v)
	{
		// Precision 1 rounds both values to one decimal place, so 0.866 is compared as 0.9 and
		// small float error from the raycast does not fail a test.
		Assert.Equal(x, v.x, 1);
		Assert.Equal(y, v.y, 1);
	}
}

public class BeamTests
{
	[Fact]
	public void BeamRunsFromTheLightToWhatItHits()
	{
		Play.Level(1);
		DrawLine first = Play.Beams(Game.White).Single(b => b.transform.position.x == 0);
		Play.Near(0, 0, Play.Point(first, 0));
		// The mirror at x 5 is a 2 by 0.2 box turned 30 degrees, and the ray enters its lower face
		// at t 4.8, so the first segment ends at (4.8, 0).
		Play.Near(4.8f, 0, Play.Point(first, 1));
	}

	[Fact]
	public void BeamWithNothingInItsWayEnds100UnitsOn()
	{
		Play.Level(1);
		GameObject.Find("Mirror").SetActive(false);
		LightSource.RefreshBeam();
		Game.Command("wait 0.2");
		Play.Near(100, 0, Play.Point(Play.Beams(Game.White).Single(), 1));
	}
}

public class MirrorTests
{
	[Fact]
	public void MirrorReflectsTheBeam()
	{
		Play.Level(1);
		DrawLine reflected = Play.Beams(Game.White).Single(b => b.transform.position.x > 4);
		Play.Near(4.8f, 0, Play.Point(reflected, 0));
		// The face hit has normal (-0.5, 0.866), and reflecting (1, 0) gives (1, 0) minus 2 times
		// -0.5 times that normal, which is (0.5, 0.866).
		Play.Near(0.5f, 0.866f, reflected.direction);
	}

	[Fact]
	public void MirrorPastMaxReflectionsStopsTheBeam()
	{
		Play.Level(1);
		Object.FindObjectOfType<Reflector>().maxReflections = 0;
		LightSource.RefreshBeam();
		Game.Command("wait 0.2");
		Play.Near(4.8f, 0, Play.Point(Play.Beams(Game.White).Single(), 1));
	}
}

public class PrismTests
{
	[Fact]
	public void PrismSplitsItsColourIntoThreeBeams()
	{
		Play.Level(2);
		Play.Near(5, 1.12f, Play.Point(Play.Beams(Game.Red).Single(), 0));
		Play.Near(0, 1, Play.Beams(Game.Red).Single().direction);
		// The green segment that leaves the prism starts left of x 7, and the filter skips any
		// green segment starting at the mirror near x 10.
		DrawLine green = Play.Beams(Game.Green).First(b => b.transform.position.x < 7);
		Play.Near(6.12f, 0, Play.Point(green, 0));
		Play.Near(1, 0, green.direction);
		Play.Near(5, -1.12f, Play.Point(Play.Beams(Game.Blue).Single(), 0));
		Play.Near(0, -1, Play.Beams(Game.Blue).Single().direction);
	}

	[Fact]
	public void PrismStopsABeamOfAnotherColour()
	{
		Play.Level(2);
		Object.FindObjectOfType<PrismScript>().lineColor = Game.Red;
		LightSource.RefreshBeam();
		Game.Command("wait 0.2");
		// With the prism set to red, the white beam stops at the left edge, a 0.1 thick box at x 4
		// whose near face is at 3.95.
		Play.Near(3.95f, 0, Play.Point(Play.Beams(Game.White).Single(), 1));
		Assert.Empty(Play.Beams(Game.Green));
	}
}

public class GoalTests
{
	[Fact]
	public void ReachedGoalClearsTheLevelAfterTimeDelayForWin()
	{
		Play.Level(1);
		Game.Command("click Mirror");
		// The click turns the mirror from 30 to 45 degrees, so the beam goes straight up into the
		// goal at (5, 5); the win is not shown after 0.5 s but is by 1.5 s.
		Assert.DoesNotContain("ContinueButton", Game.Command("wait 0.5"));
		string shown = Game.Command("wait 1");
		Assert.Contains("ContinueButton, ClearText", shown);
		Assert.DoesNotContain("Restart", shown);
	}

	[Fact]
	public void LastLevelShowsRestartButtonAndFinishedText()
	{
		Play.Level(2);
		Game.Command("click Mirror");
		string shown = Game.Command("wait 1.5");
		Assert.Contains("RestartButton, FinishedText", shown);
		Assert.DoesNotContain("Continue", shown);
	}

	[Fact]
	public void GoalOfAnotherColourDoesNotCount()
	{
		Play.Level(2);
		GameObject.Find("Goal").GetComponent<InputColorRestriction>().lineColor = Game.Red;
		Game.Command("click Mirror");
		Assert.DoesNotContain("RestartButton", Game.Command("wait 1.5"));
	}

	[Fact]
	public void WithoutCanvasTheNextSceneLoads()
	{
		Play.Level(1);
		GameObject.Find("Canvas").SetActive(false);
		Game.Command("click Mirror");
		Assert.StartsWith("2 Level2", Game.Command("wait 1.5"));
	}
}

public class RotateOnClickTests
{
	[Fact]
	public void ClickTurnsTheMirrorPlaysItsSoundAndSendsTheBeamAnew()
	{
		Play.Level(1);
		Game.Command("click Mirror");
		Game.Command("wait 0.2");
		GameObject mirror = GameObject.Find("Mirror");
		Play.Near(-0.707f, 0.707f, mirror.transform.up);
		Assert.True(mirror.GetComponent<AudioSource>().isPlaying);
		Play.Near(0, 1, Play.Beams(Game.White).Single(b => b.transform.position.x > 4).direction);
	}

	[Fact]
	public void HeldMouseTurnsAgainEveryDelayUntilRelease()
	{
		Play.Level(1);
		Game.Command("click Mirror 0.7");
		Game.Command("wait 1");
		// Up of (-0.866, 0.5) means 60 degrees: the press turns the mirror from 30 to 45, and
		// holding it for 0.7 s turns it once more.
		Play.Near(-0.866f, 0.5f, GameObject.Find("Mirror").transform.up);
	}
}

public class GlobalManagerTests
{
	[Fact]
	public void StartScreenIsLeftAfterLeaveStartScreenTime()
	{
		Engine.Start(Game.Scenes);
		// The start screen is still shown at 9.5 s but has been left by 10.5 s.
		Assert.StartsWith("0 Start", Game.Command("wait 9.5"));
		Assert.StartsWith("1 Level1", Game.Command("wait 1"));
	}

	[Fact]
	public void ClickLeavesTheStartScreen()
	{
		Engine.Start(Game.Scenes);
		Assert.StartsWith("1 Level1", Game.Command("click Title"));
	}

	[Fact]
	public void ReturnSkipsALevelAndAfterTheLastGoesToTheStart()
	{
		Play.Level(1);
		Assert.StartsWith("2 Level2", Game.Command("key Return"));
		Assert.StartsWith("0 Start", Game.Command("key Return"));
	}
}

public class UITests
{
	[Fact]
	public void ContinueLoadsTheNextLevel()
	{
		Play.Level(1);
		Game.Command("click Mirror");
		Game.Command("wait 1.5");
		Assert.StartsWith("2 Level2", Game.Command("click ContinueButton"));
	}
}

public class StatsUITests
{
	[Fact]
	public void LevelNameShowsAndHelpTextHidesAndF1ShowsIt()
	{
		Assert.Contains("LevelName \"Level 1\", HelpText \"", Play.Level(1));
		Assert.DoesNotContain("HelpText \"", Game.Command("wait 3"));
		Assert.Contains("HelpText \"", Game.Command("key F1"));
		Assert.DoesNotContain("HelpText \"", Game.Command("key F1"));
	}
}

public class StartTests
{
	[Fact]
	public void TypedCommandsPlayTheGame()
	{
		StringWriter output = new StringWriter();
		System.Console.SetOut(output);
		// Main prints the start status and then one line for each command, and returns when
		// ReadLine gives null at the end of this input.
		System.Console.SetIn(new StringReader("key Return\nwait 0.5\nclick Mirror\nwait 1.5\nclick Nothing\nnonsense\n"));
		Game.Main();
		string[] lines = output.ToString().Split('\n');
		Assert.Contains(lines, l => l.StartsWith("1 Level1") && l.EndsWith("ContinueButton, ClearText \"Level clear!\""));
		Assert.Contains("No active object named Nothing", lines);
		Assert.Contains("Cannot read: nonsense", lines);
	}
}
