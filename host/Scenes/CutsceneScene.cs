using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cutscene scenes "c_x-y" (the names in AutogenListActiveScenes, the same as
/// GameConstants.cutscenesBeforeLevels): one generic cutscene for every name. The player walks to
/// a mark, says a line, turns round, and the camera moves while the line is said; then the
/// CutsceneManager fades to black and loads the level (GameSetupInfo.LoadNextLevelDirectly).
/// </summary>
public static class CutsceneScene
{
	/// <summary>Localization key of the line the player says (src/Localization.csv).</summary>
	public const string TalkKey = "CUTSCENE_TALK";

	/// <summary>Seconds of each fade (shorter than the script default of 3, to keep runs short).</summary>
	public const float FadeTime = 1.0f;

	/// <summary>Top of the floor.</summary>
	public const float FloorY = 0.0f;

	public static readonly Vector3 PlayerStart = new Vector3(-10.0f, FloorY, 0.0f);
	public static readonly Vector3 WalkTarget = new Vector3(10.0f, FloorY, 0.0f);
	public static readonly Vector3 CameraStart = new Vector3(0.0f, 10.0f, -60.0f);
	public static readonly Vector3 CameraTarget = new Vector3(10.0f, 8.0f, -40.0f);

	/// <summary>Seconds the camera takes to reach CameraTarget.</summary>
	public const float CameraMoveTime = 1.0f;

	/// <summary>The cutscene scene names the code can load.</summary>
	public static string[] Names
	{
		get
		{
			List<string> names = new List<string>();
			foreach (string name in AutogenListActiveScenes.sceneNames)
			{
				if (name.StartsWith("c_"))
				{
					names.Add(name);
				}
			}
			return names.ToArray();
		}
	}

	public static void Register()
	{
		foreach (string name in Names)
		{
			string sceneName = name;
			EngineHost.RegisterScene(sceneName, () => Build(sceneName));
		}
	}

	/// <summary>Builds the cutscene named name in the scene being loaded.</summary>
	public static CutsceneManager Build(string name)
	{
		GameSetupInfo setup = GameSetupInfo.Instance;
		if (string.IsNullOrEmpty(setup.levelName))
		{
			// Started straight from this scene (host --scene): the level it goes before comes next.
			setup.levelName = name.Substring(2);
		}

		BootScenes.Make<SFXManager>("SFXManager", null).customRestrictions = new SFXManager.SoundTimeRestrictions[0];
		BootScenes.Make<FadeEffect>("FadeEffect", null);
		BuildSpeechManager();

		BoxCollider2D floor = BootScenes.Make<BoxCollider2D>("Floor", null);
		floor.transform.position = new Vector3(0.0f, FloorY - 1.0f, 0.0f);
		floor.size = new Vector2(200.0f, 2.0f);

		Camera camera = BootScenes.Make<Camera>("CutsceneCamera", null);
		camera.transform.position = CameraStart;

		GameObject player = Object.Instantiate<GameObject>(PlayerPrefab.Build());
		player.name = "Player 1";
		player.transform.position = PlayerStart;

		CutsceneManager manager = BootScenes.Make<CutsceneManager>("CutsceneManager", null);
		manager.cutsceneName = name;
		manager.fadeTime = FadeTime;
		manager.fadeSprite = BootScenes.Make<SpriteRenderer>("FadeSprite", camera.transform);
		manager.cutsceneCamera = camera;
		manager.characters = new LogicPlayer[] { player.GetComponent<LogicPlayer>() };

		// The player's actions: walk to the mark facing left, say the line, turn right.
		CutsceneAction walk = new CutsceneAction();
		walk.actionType = CutsceneActionType.PlayerMoveToPosition;
		walk.startType = CutsceneActionStartType.AtGivenTime;
		walk.targetPos = Mark("WalkTarget", WalkTarget);
		walk.lookRight = false;

		CutsceneAction talk = new CutsceneAction();
		talk.actionType = CutsceneActionType.PlayerTalk;
		talk.startType = CutsceneActionStartType.AfterLastActionFinishes;
		talk.dialog = TalkKey;
		talk.balloonType = SpeechBalloonType.Normal;

		CutsceneAction look = new CutsceneAction();
		look.actionType = CutsceneActionType.PlayerLookAt;
		look.startType = CutsceneActionStartType.AfterLastActionFinishes;
		look.lookRight = true;

		CutsceneManager.ArrayActions playerActions = new CutsceneManager.ArrayActions();
		playerActions.array = new CutsceneAction[] { walk, talk, look };
		manager.charActions = new CutsceneManager.ArrayActions[] { playerActions };

		// The scene's action: the camera moves once the player starts talking ("1-1": first
		// character, second action).
		CutsceneAction moveCamera = new CutsceneAction();
		moveCamera.actionType = CutsceneActionType.MoveCameraToPosition;
		moveCamera.startType = CutsceneActionStartType.AfterCustomActionStarts;
		moveCamera.customActionName = "1-1";
		moveCamera.targetPos = Mark("CameraTarget", CameraTarget);
		moveCamera.duration = CameraMoveTime;
		moveCamera.moveInterpType = InterpolationType.Linear;
		manager.actions = new CutsceneAction[] { moveCamera };
		return manager;
	}

	static Transform Mark(string name, Vector3 position)
	{
		Transform mark = new GameObject(name).transform;
		mark.position = position;
		return mark;
	}

	/// <summary>The speech manager and its balloon prefab (SpeechWidget with a UILabel and a UISprite).</summary>
	static SpeechManager BuildSpeechManager()
	{
		SpeechWidget widget = BootScenes.Make<SpeechWidget>("SpeechWidget", null);
		widget.textLabel = BootScenes.Make<UILabel>("Text", widget.transform);
		widget.textLabel.width = 200;
		widget.textLabel.height = 40;
		widget.speechBalloon = BootScenes.Make<UISprite>("Balloon", widget.transform);
		widget.speechBalloon.width = 220;
		widget.speechBalloon.height = 60;
		EngineHost.MakePrefab(widget.gameObject);

		SpeechManager speech = BootScenes.Make<SpeechManager>("SpeechManager", null);
		speech.speechWidgetPrefab = widget.gameObject;
		return speech;
	}
}
