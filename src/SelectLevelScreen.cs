/*
 * Lets the player browse the unlocked story chapters and start the first level of one. When the
 * screen finishes fading in, it tints each chapter image white or gray by unlock state and selects
 * chapter 0 the first time. Stick moves cycle only through the unlocked chapters, B returns to the
 * menu, and A starts the selected chapter through MenuSceneController. SelectChapter shows only
 * the selected chapter's image and sets the localized chapter title.
 */
using UnityEngine;

public class SelectLevelScreen : BaseScreen {
	#region Inspector Assigned
	public UIButton backButton;
	public UILabel selectedChapterLabel;

	public UITexture[] levelImages = new UITexture[GameConstants.NumChapters];
	#endregion

	#region Private Members
	/// <summary>
	/// -1 means nothing has been selected yet, which makes FinishFadingIn pick chapter 0.
	/// </summary>
	private int selectedChapterIndex = -1;
	#endregion

	#region Properties
	public override ScreenType Type {
		get {
			return ScreenType.SelectLevelScreen;
		}
	}
	#endregion

	public override void ActivateScreen() {
		base.ActivateScreen();
	}

	protected override void FinishFadingIn() {
		base.FinishFadingIn();

		StoryModeInfo storyModeInfo = GameSetupInfo.Instance.userInfo.storyModeInfo;
		for(int i = 0; i < levelImages.Length; ++i) {
			// UnlockedChapters is a count, so with 2 the slots 0 and 1 show white and the rest gray.
			bool unlocked = (i < storyModeInfo.UnlockedChapters);
			Color chapterColor = unlocked ? Color.white : Color.gray;
			levelImages[i].color = chapterColor;
		}

		// Only the first fade-in picks chapter 0; later fade-ins keep whatever chapter was last
		// selected.
		if(selectedChapterIndex < 0) {
			SelectChapter(0);
		}
	}

	public override void DeactivateScreen() {
		base.DeactivateScreen();
	}

	protected override void UpdateScreenInputs() {
		// Input is ignored until both the press and the move cooldowns have elapsed, so a held
		// stick steps one chapter per cooldown period.
		if(timeSinceLastPress < MinTimeBetweenKeyPresses ||
			timeSinceLastMove < MinTimeBetweenKeyPresses) {
			return;
		}

		// Only one action runs per frame: back wins over confirm, and both win over stick
		// movement.
		if(inputs.bJustReleased) {
			timeSinceLastPress = 0.0f;
			OnGoBack();
		} else if(inputs.aJustReleased) {
			timeSinceLastPress = 0.0f;
			OnLevelSelected();
		} else if(inputs.leftStickHorizontal < -0.5f) {
			timeSinceLastMove = 0.0f;
			OnSelectPrevLevel();
		} else if(inputs.leftStickHorizontal > 0.5f) {
			timeSinceLastMove = 0.0f;
			OnSelectNextLevel();
		}
	}

	private void SelectChapter(int index) {
		// The NumChapters bound matches the levelImages size and the CHAPTER_1..CHAPTER_8 keys.
		DebugUtils.Assert(index >= 0 && index < GameConstants.NumChapters, "Error! The chapter index is not valid");
		selectedChapterIndex = index;
		string key = string.Format("CHAPTER_{0}", index + 1);
		selectedChapterLabel.text = Localization.Get(key);

		// Only the selected chapter's image stays active; all the others are hidden.
		for(int i = 0; i < levelImages.Length; ++i) {
			bool active = (i == selectedChapterIndex);
			levelImages[i].gameObject.SetActive(active);
		}
	}

	public void OnGoBack() {
		MenuSceneController menuSceneController = ObjectTracker.GetObject<MenuSceneController>();
		menuSceneController.GoBackToMenuScene();
	}

	public void OnLevelSelected() {
		GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
		StoryModeInfo storyModeInfo = gameSetupInfo.userInfo.storyModeInfo;

		// Same rule as the tint and the browsing: an index from UnlockedChapters on does not start.
		if(storyModeInfo.UnlockedChapters <= selectedChapterIndex) {
			return;
		}

		int chapter = (selectedChapterIndex + 1);
		// Level names are built as chapter then "-1": index 2 gives "3-1".
		gameSetupInfo.levelName = chapter.ToString() + "-1";
		gameSetupInfo.gameType = GameType.PlayLevel;
		// Starts with half the maximum lives, rounded up: MaxLives 5 gives 2.5, which becomes 3.
		gameSetupInfo.initialLives = Mathf.CeilToInt(0.5f * gameSetupInfo.MaxLives);

		MenuSceneController menuSceneController = ObjectTracker.GetObject<MenuSceneController>();
		menuSceneController.StartPlaying();
	}

	public void OnSelectPrevLevel() {
		int numUnlockedChapters = GameSetupInfo.Instance.userInfo.storyModeInfo.UnlockedChapters;

		// With no unlocked chapters the selection does not move.
		if(numUnlockedChapters > 0) {
			selectedChapterIndex--;
			if(selectedChapterIndex < 0) {
				// Wraps to the last unlocked chapter: with 3 unlocked, stepping back from index 0
				// gives 2.
				selectedChapterIndex = numUnlockedChapters - 1;
			}

			SelectChapter(selectedChapterIndex);
		}
	}

	public void OnSelectNextLevel() {
		int numUnlockedChapters = GameSetupInfo.Instance.userInfo.storyModeInfo.UnlockedChapters;

		if(numUnlockedChapters > 0) {
			// Wraps within the unlocked chapters: with 3 unlocked, index 2 goes to (2 + 1) % 3 =
			// 0.
			selectedChapterIndex = (selectedChapterIndex + 1) % (numUnlockedChapters);

			SelectChapter(selectedChapterIndex);
		}
	}
}
