using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's controls in the level arena (host LevelScene, player from PlayerPrefab), driven by keys through
/// Rewired's keyboard layout: arrows move, Ctrl is A (jump), Shift is B (hook), Space is X (magnet hook), Alt is Y (boots).
/// </summary>
public class PlayerControllerTests
{
	// Starts level 1-2 as the game does and returns its player once the GameManager has spawned it.
	internal static LogicPlayer StartLevel()
	{
		GameScope.StartLevel("1-2");
		EngineHost.Frames(2);
		return LevelScene.Player;
	}

	// Puts the player on the floor at x, standing still, as a respawn does.
	internal static void PlaceOnFloor(LogicPlayer player, float x)
	{
		player.transform.position = new Vector3(x, LevelScene.FloorY, 0.0f);
		player.CharController.ResetState();
		EngineHost.Frames(3);
		Assert.True(player.CharController.Grounded);
	}

	static List<Ball> Balls(BallType type, BallSize size, float minX, float maxX)
	{
		List<Ball> found = new List<Ball>();
		foreach (Ball ball in Object.FindObjectsOfType<Ball>())
		{
			float x = ball.transform.position.x;
			if (ball.type == type && ball.size == size && x > minX && x < maxX)
			{
				found.Add(ball);
			}
		}
		return found;
	}

	[Fact]
	public void WalksRightOnTheFloorAndStopsAtAWall()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			// The closed mechanic door is a solid wall from DoorX - 1; the player's box is 4 wide, its origin in the middle.
			PlaceOnFloor(player, LevelScene.DoorX - 16.0f);

			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Frames(15);
			float midX = player.transform.position.x;
			Assert.True(midX > LevelScene.DoorX - 15.0f, "walking right: x " + midX);
			Assert.Equal(LevelScene.FloorY, player.transform.position.y, 3);
			Assert.True(player.CharController.Grounded);

			EngineHost.Frames(60);
			Input.SetKey(KeyCode.RightArrow, false);
			Vector3 pos = player.transform.position;
			Assert.Equal(LevelScene.DoorX - 1.0f - 0.5f * PlayerPrefab.ColliderSize.x, pos.x, 1);
			Assert.Equal(LevelScene.FloorY, pos.y, 3);
			Assert.Equal(0.0f, player.CharController.Velocity.x, 3);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void JumpsAndLandsOnce()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			PlaceOnFloor(player, 240.0f);
			int jumps = 0;
			int landings = 0;
			player.CharController.JumpStarted += c => jumps++;
			player.CharController.CharLanded += (c, v) => landings++;

			Input.SetKey(KeyCode.LeftControl, true);
			float top = 0.0f;
			int frames = 0;
			bool landed = false;
			for (; frames < 150 && !landed; frames++)
			{
				EngineHost.Frame();
				top = Mathf.Max(top, player.transform.position.y);
				landed = frames > 5 && player.CharController.Grounded;
			}
			Input.SetKey(KeyCode.LeftControl, false);
			EngineHost.Frames(10);

			// Jump speed 45 against gravity 100 peaks about 10 units up, after about 0.45 s, and lands about 0.9 s later.
			Assert.True(landed, "not landed");
			Assert.InRange(top, 8.0f, 11.0f);
			Assert.InRange(frames, 45, 65);
			Assert.Equal(LevelScene.FloorY, player.transform.position.y, 3);
			Assert.Equal(1, jumps);
			Assert.Equal(1, landings);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void ClimbsTheLadderOntoTheLedge()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			PlaceOnFloor(player, LevelScene.LadderX);

			Input.SetKey(KeyCode.UpArrow, true);
			bool onLadder = false;
			for (int i = 0; i < 150 && !(onLadder && player.CharController.State == CharacterController2D.CharState.Normal); i++)
			{
				EngineHost.Frame();
				onLadder |= player.CharController.State == CharacterController2D.CharState.OnLadder;
			}
			Input.SetKey(KeyCode.UpArrow, false);
			// Off the top it stands on the ledge without a hop above it.
			float highest = player.transform.position.y;
			Assert.True(game.RunUntil(() => (highest = Mathf.Max(highest, player.transform.position.y)) >= 0.0f && player.CharController.Grounded, 60), "not standing after the climb");
			Assert.Equal(LevelScene.LadderTopY, highest, 2);

			Assert.True(onLadder, "never on the ladder");
			Assert.Equal(CharacterController2D.CharState.Normal, player.CharController.State);
			Assert.Equal(LevelScene.LadderTopY, player.transform.position.y, 2);
			Assert.True(player.CharController.Grounded);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void WithTheBootsOnFallsUpAndWalksOnTheCeiling()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			PlaceOnFloor(player, 240.0f);

			// The boots go on when Y is let go.
			GameScope.Tap(KeyCode.LeftAlt, 2);
			EngineHost.Frame();
			Assert.True(player.BootsActive);
			Assert.True(game.RunUntil(() => player.CharController.Grounded, 120), "never reached the ceiling");
			// Upside down: the feet (the origin) touch the ceiling.
			Assert.Equal(LevelScene.CeilingY, player.transform.position.y, 2);
			Assert.Equal(-1.0f, player.CharController.GravityMultiplier);

			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Frames(30);
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.True(player.transform.position.x > 248.0f, "x " + player.transform.position.x);
			Assert.Equal(LevelScene.CeilingY, player.transform.position.y, 2);
			Assert.True(player.CharController.Grounded);
			Assert.True(player.BootsActive);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void HookShotUpUnderTheBigBallSplitsItInTwoSmallerBalls()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			List<Ball> big = Balls(BallType.Yellow, BallSize.Big, LevelScene.BigBallPenMinX, LevelScene.BigBallPenMaxX);
			Assert.Single(big);
			Ball ball = big[0];
			float x0 = ball.transform.position.x;
			EngineHost.Frame();
			float dir = Mathf.Sign(ball.transform.position.x - x0);
			// Stand a little ahead of the ball, so it runs into the cable.
			PlaceOnFloor(player, Mathf.Clamp(ball.transform.position.x + 6.0f * dir, LevelScene.BigBallPenMinX + 6.0f, LevelScene.BigBallPenMaxX - 6.0f));

			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.True(game.RunUntil(() => !ball.gameObject.activeInHierarchy, 120), "the big ball was not hit");
			EngineHost.Frame();

			List<Ball> medium = Balls(BallType.Yellow, BallSize.Medium, LevelScene.BigBallPenMinX, LevelScene.BigBallPenMaxX);
			Assert.Equal(2, medium.Count);
			Assert.All(medium, b => Assert.True(b.radius < ball.radius));
			Assert.All(medium, b => Assert.True(b.gameObject.activeInHierarchy));
			Assert.Empty(Balls(BallType.Yellow, BallSize.Big, LevelScene.BigBallPenMinX, LevelScene.BigBallPenMaxX).FindAll(b => b.gameObject.activeInHierarchy));
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void HookStopsAtTheLedgeAbove()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			// Under the ledge, away from the ladder: the hook, 50 units a second, meets the ledge's underside long before its full length.
			PlaceOnFloor(player, 292.0f);

			GameScope.Tap(KeyCode.LeftShift, 2);
			Hook hook = null;
			Assert.True(game.RunUntil(() => (hook = Object.FindObjectOfType<Hook>()) != null, 5));
			float headTop = 0.0f;
			int frames = 0;
			while (hook.gameObject.activeInHierarchy && frames < 120)
			{
				headTop = Mathf.Max(headTop, hook.head.transform.position.y);
				EngineHost.Frame();
				frames++;
			}
			Assert.False(hook.gameObject.activeInHierarchy);
			Assert.InRange(headTop, LevelScene.LadderTopY - 2.0f, LevelScene.LadderTopY - 1.0f + 0.5f);
			Assert.True(frames < 30, "hook lived " + frames + " frames");
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	[Fact]
	public void MagnetHookFiredAtAMagnetHooksUpAndThePlayerSwings()
	{
		using (GameScope game = new GameScope())
		{
			LogicPlayer player = StartLevel();
			Vector3 magnetPos = LevelScene.FixedMagnetPos;
			PlaceOnFloor(player, magnetPos.x + 6.0f);

			GameScope.Tap(KeyCode.Space, 3);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Hooked, 60), "not hooked, state " + player.State);
			MagnetHook hook = (MagnetHook)player.AttachedHook;
			Assert.Equal(MagnetHook.HookState.Hooked, hook.State);
			Assert.IsType<FixedMagnet>(hook.Magnet);
			Assert.Equal((Vector2)magnetPos, hook.HeadPos);

			// Up shortens the rope and lifts the player off the floor; let go, it swings under the magnet at a fixed distance.
			float hookedRope = ((Vector2)(player.Center - magnetPos)).magnitude;
			GameScope.Tap(KeyCode.UpArrow, 30);
			EngineHost.Frames(2);
			Assert.True(player.transform.position.y > LevelScene.FloorY + 4.0f, "not lifted: y " + player.transform.position.y);
			float rope = ((Vector2)(player.Center - magnetPos)).magnitude;
			float minX = float.MaxValue;
			float maxX = float.MinValue;
			Assert.True(rope < hookedRope - 5.0f, "rope " + hookedRope + " -> " + rope);
			for (int i = 0; i < 120; i++)
			{
				EngineHost.Frame();
				float x = player.Center.x;
				minX = Mathf.Min(minX, x);
				maxX = Mathf.Max(maxX, x);
				Assert.InRange(((Vector2)(player.Center - magnetPos)).magnitude, rope - 0.1f, rope + 0.1f);
			}
			Assert.True(minX < magnetPos.x - 2.0f && maxX > magnetPos.x + 2.0f, "swing x " + minX + ".." + maxX);
			Assert.Equal(LogicPlayer.PlayerState.Hooked, player.State);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
