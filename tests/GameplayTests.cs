/*
 * Tests real play in the main scene: dots in index order, groups and branches, level and
 * checkpoint growth, crosses and the timed clock. The helpers look only at active objects, and
 * touch turns a world point into a screen touch and runs a frame so the hit is handled before the
 * asserts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests : GameTest {
	static DotControl[] dots() {
		return Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<DotControl>()).Where(d => d != null).ToArray();
	}

	/// <summary>
	/// This throws if no active dot has this index.
	/// </summary>
	static DotControl dot(int index) { return dots().First(d => d.getIndex() == index); }

	static CheckpointControl checkpoint(string level) {
		// This matches the checkpoint by its text, the level number, and returns null when none is
		// active.
		return Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<CheckpointControl>()).FirstOrDefault(c => c != null && c.checkpointText.text == level);
	}

	static string score { get { return find<Text>("Score").text; } }
	static string reason { get { return find<Text>("GameOverReason").text; } }

	[Fact]
	public void DotsTakenInOrderScoreAndASkippedDotEndsTheGameAndSavesTheBest() {
		play("Endless");
		// More than eight dots exist at the start, so dot 4 is there to be touched after dot 1.
		Assert.True(dots().Max(d => d.getIndex()) > 8);

		touch(dot(1).transform.position);
		Assert.Equal("1", score);
		Assert.True(dot(1).isVisited);
		Assert.NotEqual(Color.white, dot(1).GetComponent<SpriteRenderer>().color);

		// Going from 1 to 4 skips a dot. The game ends, dot 2 turns red and the best of 1 is saved
		// at once, and the reason becomes New High Score after about two seconds.
		touch(dot(4).transform.position);
		Assert.Equal("Missed a Dot!", reason);
		Assert.Equal(Color.red, dot(2).GetComponent<SpriteRenderer>().color);
		Assert.Equal(1, DataManager.instance.bestDotCount);
		type("wait 2.1");
		Assert.Equal("New High Score!", reason);
		Assert.True(find<Text>("FinalScore").gameObject.activeInHierarchy);

		// A new launch shows the saved best on the title.
		launch();
		Assert.Equal("1", find<Text>("HighScore").text);
	}

	[Fact]
	public void AGroupIsTakenWholeBeforeTheNextIndexAndABranchAddsItsScore() {
		play("Endless");
		// Dots of our own beside the path, below the camera so that it does not move.
		GameObject segment = new GameObject("segment");
		DotControl left = Scenes.dot(segment, "dot", 1.5f, -4.5f, 1, 2), right = Scenes.dot(segment, "dot", 2.5f, -4.5f, 1, 2);
		DotControl fork = Scenes.dot(segment, DotMaker.BRANCH_LEFT, 2.5f, -3.5f, 2, 1);
		fork.branchScore = 5;
		GameObject arm = new GameObject("arm");
		arm.transform.parent = fork.transform;
		DotControl armDot = Scenes.dot(arm, "dot", 1.5f, -2.5f, 1, 1);
		DotControl lone = Scenes.dot(segment, "dot", 2.5f, -2.5f, 3, 2), ahead = Scenes.dot(segment, "dot", 1.5f, -1.5f, 4, 1);
		type("wait 0.1");

		touch(left.transform.position);
		touch(right.transform.position);
		touch(fork.transform.position);
		// Left, right and the fork make 8, which includes the fork's branch score of 5. The dot on
		// the fork's arm becomes visited shortly after.
		Assert.Equal("8", score);
		type("wait 0.2");
		Assert.True(armDot.isVisited);

		touch(lone.transform.position);
		Assert.Equal("", reason);
		// Touching lone alone is no error, but going on to ahead before lone's group is complete
		// ends the game.
		touch(ahead.transform.position);
		Assert.Equal("Missed a Dot!", reason);
	}

	[Fact]
	public void DotTotalsRaiseTheLevelAndPlaceACheckpointAndABranch() {
		play("Endless");
		// The segment unlocked at the start follows the start path, behind a checkpoint.
		Assert.Equal("StartPath(Clone)", checkpoint("1").transform.parent.name);
		DotMaker maker = find<DotMaker>("Player");
		// Regions and bonuses that name no followers of their own; a path follows the last path's table.
		maker.regionPrefabs[0].GetComponent<SegmentControl>().segmentPrefs = maker.bonusPrefabs[0].GetComponent<SegmentControl>().segmentPrefs = null;
		// 39 dots stay on level 1, and the 40th raises the level to 2, with addDots returning true
		// on that call.
		Assert.False(maker.addDots(39));
		Assert.Equal(1, maker.getCurLevel());
		Assert.True(maker.addDots(1));
		Assert.Equal(2, maker.getCurLevel());

		// With the camera moved 60 up, the level 2 checkpoint and a branch dot with an arm and
		// score 5 become active, and no null prefab is logged.
		Camera.main.transform.position = Camera.main.transform.position + new Vector3(0, 60, 0);
		type("wait 0.5");
		Assert.NotNull(checkpoint("2"));
		Assert.DoesNotContain("prefab is null!", printed);
		Assert.Contains(dots(), d => d.name.StartsWith("branch") && d.branchScore == 5 && d.transform.childCount > 0);
	}

	[Fact]
	public void TouchingACrossEndsTheGame() {
		play("Endless");
		CrossControl cross = Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<CrossControl>()).First(c => c != null);
		touch(cross.transform.position);
		Assert.Equal("HIT CROSS!", reason);
		Assert.Equal(Color.red, cross.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void TimedModeEndsAfterThirtySecondsOfTouching() {
		play("Timed");
		// Only held time runs the clock. 20 seconds held plus 15 released leave the game going,
		// and 10.5 more held passes 30 and shows 0:00.
		type("touch 20 20", "wait 20", "release", "wait 15");
		Assert.Equal("", reason);
		type("touch 20 20", "wait 10.5");
		Assert.Equal("Time up!", reason);
		Assert.Equal("0:00", find<Text>("Time").text);
	}
}
