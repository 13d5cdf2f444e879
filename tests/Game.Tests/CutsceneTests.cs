using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CutsceneTests
{
	// J11: starting level 1-1 plays its cutscene: fade in, the player walks to the mark, says the line from the
	// localization table while the camera moves, typed out at a pace set by the line's length (0.25 s and 0.1 s a
	// letter), turns round; then the fade to black loads the level through the loading screen. A held plays it three
	// times as fast.
	[Fact]
	public void CutscenePlaysTheTalkAndLoadsTheLevel()
	{
		using (GameScope game = new GameScope())
		{
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.levelName = "1-1";
			setup.LoadNextLevel();
			EngineHost.Frame();
			Assert.Equal("c_1-1", EngineHost.CurrentSceneName);

			CutsceneManager cutscene = ObjectTracker.GetObject<CutsceneManager>();
			LogicPlayer player = cutscene.characters[0];
			Transform camera = cutscene.cutsceneCamera.transform;
			string said = null;
			float xWhenTalking = float.NaN;
			bool wasInCutscene = false;
			float facing = 0.0f;
			float fade = -1.0f;
			Vector3 cameraPos = Vector3.zero;
			float fastest = 0.0f;
			float typedFrom = -1.0f;
			float typedTo = -1.0f;
			Assert.True(game.RunUntil(() =>
			{
				if (game.Loads.Contains("loading"))
				{
					return true;
				}
				wasInCutscene |= player.State == LogicPlayer.PlayerState.InCutscene;
				facing = player.transform.localScale.x;
				cameraPos = camera.position;
				fade = cutscene.fadeSprite.color.a;
				fastest = Mathf.Max(fastest, Time.timeScale);
				// A held speeds the cutscene up once the picture is in.
				Input.SetKey(KeyCode.LeftControl, !cutscene.fadeSprite.gameObject.activeSelf);
				SpeechWidget widget = Object.FindObjectOfType<SpeechWidget>();
				if (widget != null && widget.textLabel.text.Length > (said ?? "").Length)
				{
					said = widget.textLabel.text;
					xWhenTalking = player.transform.position.x;
					typedFrom = typedFrom < 0.0f ? Time.time : typedFrom;
					typedTo = Time.time;
				}
				return false;
			}, 400));

			Assert.True(wasInCutscene);
			Assert.Equal("Here we go again. Time to pop some balls!", said);
			Assert.InRange(typedTo - typedFrom, 4.0f, 4.4f);
			Assert.InRange(xWhenTalking, CutsceneScene.WalkTarget.x - 2.0f, CutsceneScene.WalkTarget.x + 2.0f);
			Assert.True(facing > 0.0f);
			Assert.Equal(CutsceneScene.CameraTarget, cameraPos);
			Assert.InRange(fade, 0.9f, 1.0f);
			Assert.Equal(3.0f, fastest);
			Assert.Equal("1-1", setup.levelToLoad);
			Assert.Empty(EngineHost.Exceptions);
			Assert.Empty(game.Errors);
		}
	}

	// Start (Return) skips the cutscene, but only once it runs: pressed during the fade from black it is ignored;
	// pressed while the player walks, the fade to black starts at once and the level loads, the line never said.
	[Fact]
	public void StartSkipsTheRunningCutscene()
	{
		using (GameScope game = new GameScope())
		{
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.levelName = "3-1";
			setup.LoadNextLevel();
			EngineHost.Frame();
			CutsceneManager cutscene = ObjectTracker.GetObject<CutsceneManager>();
			LogicPlayer player = cutscene.characters[0];

			Input.SetKey(KeyCode.Return, true);
			EngineHost.Frames(10);
			Input.SetKey(KeyCode.Return, false);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.InCutscene, 90));
			Assert.True(cutscene.fadeSprite.color.a < 0.01f);

			Input.SetKey(KeyCode.Return, true);
			EngineHost.Frame();
			Input.SetKey(KeyCode.Return, false);
			Assert.True(cutscene.fadeSprite.gameObject.activeSelf);
			bool talked = false;
			Assert.True(game.RunUntil(() =>
			{
				talked |= Object.FindObjectOfType<SpeechWidget>() != null;
				return game.Loads.Contains("loading");
			}, 90));
			Assert.False(talked);
			Assert.Equal("3-1", setup.levelToLoad);
			Assert.Empty(EngineHost.Exceptions);
			Assert.Empty(game.Errors);
		}
	}

	// Scene actions get no character: a forced-input or walk action without one, and a camera move without a
	// target, are reported and end, and the cutscene plays on to the level.
	[Fact]
	public void ActionsWithoutTheirCharacterOrTargetEndAndTheCutscenePlaysOn()
	{
		using (GameScope game = new GameScope())
		{
			EngineHost.RegisterScene("c_1-1", () =>
			{
				CutsceneManager manager = CutsceneScene.Build("c_1-1");
				List<CutsceneAction> actions = new List<CutsceneAction>(manager.actions);
				foreach (CutsceneActionType type in new[] { CutsceneActionType.PlayerForceInputs, CutsceneActionType.PlayerMoveToPosition, CutsceneActionType.MoveCameraToPosition })
				{
					CutsceneAction action = new CutsceneAction();
					action.actionType = type;
					action.startType = CutsceneActionStartType.AtGivenTime;
					actions.Add(action);
				}
				manager.actions = actions.ToArray();
			});
			GameSetupInfo.Instance.levelName = "1-1";
			GameSetupInfo.Instance.LoadNextLevel();
			Input.SetKey(KeyCode.LeftControl, true);
			Assert.True(game.RunUntil(() => game.Loads.Contains("loading"), 400));
			Assert.Empty(EngineHost.Exceptions);
			Assert.Equal(3, game.Errors.Count);
		}
	}
}
