using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The engine-side rules the game's objects rely on, seen through the level that uses them: pooled objects come back
/// reset, the player's state machine, and timed interpolations that end on their target.
/// </summary>
public class CoreRulesTests
{
	[Fact]
	public void ADestroyedCrateGoesBackToItsPoolAndComesOutWholeAgain()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = PlayerControllerTests.StartLevel();
			DestructiblePlatform crate = Object.FindObjectOfType<DestructiblePlatform>();
			Collider2D col = crate.GetComponent<Collider2D>();
			Transform[] pieces = crate.pieces;
			Vector3[] restPositions = new Vector3[pieces.Length];
			for (int i = 0; i < pieces.Length; i++)
			{
				restPositions[i] = pieces[i].localPosition;
			}

			// A hook shot up from under the crate breaks it; its pieces fly and fade, then it goes back to its pool.
			PlayerControllerTests.PlaceOnFloor(player, LevelScene.DestructiblePlatformX);
			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.True(game.RunUntil(() => !col.enabled, 30), "the crate was not hit");
			EngineHost.Frames(10);
			Assert.True(pieces[0].gameObject.activeSelf);
			Assert.NotEqual(restPositions[0], pieces[0].localPosition);
			Assert.True(game.RunUntil(() => !crate.gameObject.activeSelf, 90), "the crate was not released");

			GameObject popped = ObjectTracker.GetObject<LevelManager>().GetPoolForDestructiblePlatform(LevelScene.DestructiblePlatformName).Pop();
			Assert.Same(crate.gameObject, popped);
			Assert.True(popped.activeSelf);
			Assert.True(col.enabled);
			Assert.True(crate.GetComponent<SpriteRenderer>().enabled);
			for (int i = 0; i < pieces.Length; i++)
			{
				Assert.False(pieces[i].gameObject.activeSelf);
				Assert.Equal(restPositions[i], pieces[i].localPosition);
				Assert.Equal(1.0f, pieces[i].GetComponent<SpriteRenderer>().color.a);
			}

			// Broken again, its pieces fly for the whole time again before it goes back.
			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.True(game.RunUntil(() => !col.enabled, 30), "the crate was not hit again");
			EngineHost.Frames(10);
			Assert.True(crate.gameObject.activeSelf);
			Assert.NotEqual(restPositions[0], pieces[0].localPosition);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void AShieldedHitPutsThePlayerInRecoveringAndASecondOneDoesNotRestartIt()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = PlayerControllerTests.StartLevel();
			player.timeRecoveringAfterHit = 1.0f;
			Assert.Equal(LogicPlayer.PlayerState.Normal, player.State);

			player.StartShield();
			player.OnHitByBall(null);
			int hitFrame = EngineHost.FrameCount;
			Assert.Equal(LogicPlayer.PlayerState.Recovering, player.State);
			Assert.False(player.ShieldActive);
			Assert.Equal(LayerMask.NameToLayer("RespawningPlayers"), player.gameObject.layer);

			// 0.6 s later a second shielded hit asks for Recovering again: the state carries on, its timer is not restarted.
			EngineHost.Frames(36);
			player.StartShield();
			player.OnHitByBall(null);
			Assert.Equal(LogicPlayer.PlayerState.Recovering, player.State);

			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Normal, 60), "still recovering 1.6 s after the first hit");
			Assert.InRange(EngineHost.FrameCount - hitFrame, 59, 62);
			Assert.Equal(LayerMask.NameToLayer(PlayerPrefab.Layer), player.gameObject.layer);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void SpikeysEyeSlidesToAnEyePositionAndStopsExactlyOnIt()
	{
		using (GameScope game = new GameScope())
		{
			PlayerControllerTests.StartLevel();
			Spikey spikey = Object.FindObjectOfType<Spikey>();
			Transform eye = spikey.eye.transform;

			// The eye moves in fixed steps (0.02 s), so a frame of 1/60 s may not move it: it has stopped once it has stayed put for 3 frames.
			int moves = 0;
			int movingFrames = 0;
			int stillFrames = 0;
			Vector3 last = eye.localPosition;
			bool moving = false;
			for (int i = 0; i < 150; i++)
			{
				EngineHost.Frame();
				Vector3 pos = eye.localPosition;
				if ((pos - last).sqrMagnitude > 0.0f)
				{
					moving = true;
					movingFrames++;
					stillFrames = 0;
				}
				else if (moving && ++stillFrames == 3)
				{
					// Stopped: exactly on one of the eye positions.
					moving = false;
					moves++;
					Assert.Contains(spikey.eyePositions, p => (p.localPosition - pos).sqrMagnitude < 1e-10f);
				}
				last = pos;
			}
			Assert.True(moves >= 2, "eye moves: " + moves);
			// Each move is spread over several frames (0.1 s), not a jump.
			Assert.True(movingFrames >= 3 * moves, movingFrames + " moving frames for " + moves + " moves");
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
