/*
 * Checks that DataManager saves its counts to Game1.bin and that a fresh instance loads them after
 * an engine reset. It also checks that one changed byte makes the load drop the stored values.
 * start adds CloudDataProvider before DataManager.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PersistenceTests : GameTest {
	static DataManager start() {
		GameObject g = new GameObject("DataManager");
		g.AddComponent<CloudDataProvider>();
		return g.AddComponent<DataManager>();
	}

	[Fact]
	public void ScoresAreKeptBetweenRunsAndATamperedFileIsIgnored() {
		DataManager data = start();
		data.lifetimeDotCount = 123457;
		data.bestDotCount = 80;
		data.lastDotCount = 12;
		data.bestTimedDotCount = 33;
		data.lastTimedDotCount = 31;
		data.bestZenDotCount = 51;
		data.lastZenDotCount = 50;
		data.scoreFreqsEndless[0] = 4;
		data.scoreFreqsTimed[1] = 2;
		data.scoreFreqsZen[2] = 1;
		data.save();

		Engine.Reset();
		DataManager loaded = start();
		Assert.Equal(new[] { 123457, 80, 12, 33, 31, 51, 50 }, new[] { loaded.lifetimeDotCount, loaded.bestDotCount, loaded.lastDotCount,
			loaded.bestTimedDotCount, loaded.lastTimedDotCount, loaded.bestZenDotCount, loaded.lastZenDotCount });
		Assert.Equal(new[] { 4, 2, 1 }, new[] { loaded.scoreFreqsEndless[0], loaded.scoreFreqsTimed[1], loaded.scoreFreqsZen[2] });

		string file = saves + "/Game1.bin";
		byte[] bytes = File.ReadAllBytes(file);
		// This adds one to the first byte of the stored 123457. After that, the lifetime and
		// endless best load as 0, while the timed last score, 31, still loads.
		bytes[bytes.AsSpan().IndexOf(BitConverter.GetBytes(123457))]++;
		File.WriteAllBytes(file, bytes);
		Engine.Reset();
		DataManager tampered = start();
		Assert.Equal(0, tampered.lifetimeDotCount);
		Assert.Equal(0, tampered.bestDotCount);
		Assert.Equal(31, tampered.lastTimedDotCount);
	}
}
