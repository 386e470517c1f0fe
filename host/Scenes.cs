/*
 * Gives Engine one builder for each of the three scenes. Each builder creates that scene's
 * objects, sets the scripts' fields to fixed values and adds the button and toggle listeners.
 * Engine.LoadScene runs a builder while building is raised, so no Awake runs until the whole scene
 * exists and every field is set. Objects that start hidden are filled with their children first
 * and only then deactivated, so they do not wake until something shows them. Templates are taken
 * out of the world with Engine.MakePrefab and kept only in DotMaker's fields, and the small
 * helpers at the end make every object here.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's three scenes in code, with the game's own components and plain values, in
/// place of the engine's scene files. No game logic lives here.
/// </summary>
public static class Scenes {
	/// <summary>
	/// TitleControl's default mainScene is the same string as MAIN.
	/// </summary>
	public const string SPLASH = "scene_splash", TITLE = "scene_title", MAIN = "scene_main";

	public static void register() {
		Engine.Register(SPLASH, splash);
		Engine.Register(TITLE, title);
		Engine.Register(MAIN, main);
	}

	/// <summary>CONFIG_URL, else the config.xml shipped beside the host.</summary>
	static string configUrl() {
		string url = Environment.GetEnvironmentVariable("CONFIG_URL");
		// An unset or empty CONFIG_URL falls back to config.xml in the application's base
		// directory, turned into an absolute file URI.
		return string.IsNullOrEmpty(url) ? new Uri(Path.Combine(AppContext.BaseDirectory, "config.xml")).AbsoluteUri : url;
	}

	static void splash() {
		GameObject data = make("DataManager");
		// CloudDataProvider is added before DataManager. Engine wakes components in the order they
		// were added, so its Awake runs first.
		CloudDataProvider cloud = data.AddComponent<CloudDataProvider>();
		cloud.configUrl = configUrl();
		cloud.adInterval = 120;
		data.AddComponent<DataManager>();

		GameObject music = make("MusicPlayer");
		MusicPlayer player = music.AddComponent<MusicPlayer>();
		// The two sources are children of MusicPlayer, so they share its position and its active
		// state.
		player.backgroundMusic = make("BackgroundMusic", music).AddComponent<AudioSource>();
		player.gameOverMusic = make("GameOverMusic", music).AddComponent<AudioSource>();

		make("AdsManager").AddComponent<AdsManager>();
		make("StoreManager").AddComponent<StoreManager>();

		SplashControl control = make("Splash").AddComponent<SplashControl>();
		control.titleScreen = TITLE;
		control.autoLaunch = true;
		control.launchDelay = 2f;
		text("SplashText", control.gameObject, "Loading...");
	}

	static void title() {
		// The three buttons call TitleControl's play methods. These set the play mode on
		// DataManager.instance and load mainScene.
		TitleControl control = ui("Title").AddComponent<TitleControl>();
		button("Endless", control.gameObject, control.playEndless);
		button("Timed", control.gameObject, control.playTimed);
		button("Zen", control.gameObject, control.playZen);

		GameObject panel = ui("ScorePanel");
		ScoreControl score = panel.AddComponent<ScoreControl>();
		SocialControl social = panel.AddComponent<SocialControl>();
		// Only normalColor is set in each block. look prints a button's normal colour whenever its
		// alpha is above zero.
		score.activeColors = new ColorBlock { normalColor = Color.white };
		score.inactiveColors = new ColorBlock { normalColor = Color.gray };
		score.endlessButton = button("TabEndless", panel, score.updateEndlessScore);
		score.timedButton = button("TabTimed", panel, score.updateTimedScore);
		score.zenButton = button("TabZen", panel, score.updateZenScore);
		score.highScoreText = text("HighScore", panel, "0");
		score.lifetimeScoreText = text("LifetimeScore", panel, "0");
		button("Leaderboards", panel, score.showLeaderBoards);
		button("Achievements", panel, score.showAchievements);
		button("Share", panel, score.shareScore);
		social.progressObject = spinners(panel);

		PlayControl play = ui("PlayControl").AddComponent<PlayControl>();
		// The Home and Play buttons each also get an Image, and those Images go to PlayControl.
		play.homeImage = button("Home", play.gameObject, play.goHome).gameObject.AddComponent<Image>();
		play.playImage = button("Play", play.gameObject, play.onClick).gameObject.AddComponent<Image>();
		button("ShareGame", play.gameObject, play.shareGame);
		button("Rate", play.gameObject, play.rateGame);

		PromoPopupControl popup = ui("PromoPopup").AddComponent<PromoPopupControl>();
		popup.unmindUrlAndroid = "https://play.google.com/store/apps/details?id=com.example.promo2";
		popup.unmindUrlIos = "https://itunes.apple.com/us/app/promo2/id000000002?mt=8";
		text("PromoMessage", popup.gameObject, "Try our new game!");
		button("Go", popup.gameObject, popup.gotoUnmindPage);
		button("Close", popup.gameObject, popup.dismiss);
		// The popup is hidden only after its children exist. TitleControl.Start calls show on it
		// when promoPopup is set.
		popup.gameObject.SetActive(false);
		control.promoPopup = popup;

		// The returned bar is not kept here. main keeps its own copy.
		promoBar();
		dialogs();

		image("Spinner").gameObject.AddComponent<RotateAnimator>();
		image("Floater").gameObject.AddComponent<LinearAnimator>();
		FadeControl fade = ui("Fade").AddComponent<FadeControl>();
		fade.fadePanel = image("FadePanel", fade.gameObject).gameObject;
		// The fade panel starts as fully transparent black.
		fade.fadePanel.GetComponent<Image>().color = new Color(0, 0, 0, 0);
	}

	static void main() {
		// The MainCamera tag is what Camera.main looks for. z = -10 puts the camera behind the
		// play plane at z = 0.
		GameObject cam = make("Main Camera", null, 0, 0);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		// The starting background is the same colour as the first sweep colour, and the sweep
		// itself is off.
		cam.AddComponent<Camera>().backgroundColor = new Color(0.2f, 0.3f, 0.5f);
		CameraFollower follower = cam.AddComponent<CameraFollower>();
		follower.enableBgColorSweep = false;
		follower.sweepBgColors = new[] { new Color(0.2f, 0.3f, 0.5f), new Color(0.5f, 0.2f, 0.4f), new Color(0.2f, 0.5f, 0.3f) };

		// The player starts at y = -10, while the pad is at y = -3. Its sprite is disabled, so
		// look shows no colour for it.
		GameObject player = make("Player", null, 0, -10);
		player.AddComponent<SpriteRenderer>().enabled = false;
		// Of the objects built here, only Player has a Rigidbody2D. Engine's trigger check skips
		// pairs where neither side has one, so dots and crosses only meet the player.
		player.AddComponent<Rigidbody2D>();
		// With the dots' and crosses' radius of 0.25, the player touches one when their centres
		// are less than 0.55 apart.
		player.AddComponent<CircleCollider2D>().radius = 0.3f;
		DotMaker maker = player.AddComponent<DotMaker>();
		player.AddComponent<SocialControl>();
		GobblerControl gobbler = player.AddComponent<GobblerControl>();
		follower.target = player;
		segments(maker);

		gobbler.playTime = 30;
		gobbler.scoreText = text("Score", null, "0");
		gobbler.timeText = text("Time", null, "");
		gobbler.gameOverText = text("GameOverReason", null, "");
		gobbler.nextLevelText = make("NextLevel", null, 0, -4.4f).AddComponent<TextMesh>();
		gobbler.endlessImage = image("EndlessIcon");
		gobbler.timedImage = image("TimedIcon");
		gobbler.zenImage = image("ZenIcon");
		// All three mode icons start disabled.
		foreach (Image icon in new[] { gobbler.endlessImage, gobbler.timedImage, gobbler.zenImage }) icon.enabled = false;
		// The four sounds are children of the player, so hiding the player hides them too.
		gobbler.gobbleAudio = make("GobbleSound", player).AddComponent<AudioSource>();
		gobbler.hitAudio = make("HitSound", player).AddComponent<AudioSource>();
		gobbler.bonusAudio = make("BonusSound", player).AddComponent<AudioSource>();
		gobbler.checkpointAudio = make("CheckpointSound", player).AddComponent<AudioSource>();

		// The pause bar's Animator and buttons sit on or under one image. The bar is deactivated
		// only after the toggles and spinners are under it.
		GameObject pause = image("PauseBar").gameObject;
		gobbler.buttonSlideInAnim = pause.AddComponent<Animator>();
		button("PauseRestart", pause, gobbler.restartGame);
		button("PauseHome", pause, gobbler.goBack);
		button("PauseShare", pause, gobbler.shareGame);
		button("PauseRate", pause, gobbler.rateGame);
		button("PauseLeaderboards", pause, gobbler.showLeaderBoards);
		button("PauseAchievements", pause, gobbler.showAchievements);
		gobbler.muteToggle = toggle("Mute", pause, gobbler.muteSounds);
		gobbler.musicToggle = toggle("Music", pause, gobbler.muteMusic);
		player.GetComponent<SocialControl>().progressObject = spinners(pause);
		gobbler.pauseBar = pause;
		// main builds its own promo bar, separate from the title scene's. Like the pause bar, it
		// starts hidden.
		gobbler.promoBar = promoBar();
		pause.SetActive(false);
		gobbler.promoBar.SetActive(false);

		GameObject over = ui("GameOverPanel");
		gobbler.finalScoreText = text("FinalScore", over, "");
		gobbler.bestScoreText = text("BestScore", over, "");
		gobbler.levelUpText = text("LevelUp", over, "");
		gobbler.levelUpLabel = text("LevelUpLabel", over, "");
		gobbler.newBestText = text("NewBest", over, "");
		button("OverRestart", over, gobbler.restartGame);
		button("OverHome", over, gobbler.goBack);
		button("OverShare", over, gobbler.shareGame);
		button("OverLeaderboards", over, gobbler.showLeaderBoards);
		gobbler.gameOverPanel = over;
		over.SetActive(false);

		// The feedback bar is built last and returned already hidden.
		gobbler.feedbackControl = feedback();
	}

	static FeedbackControl feedback() {
		FeedbackControl bar = ui("FeedbackBar").AddComponent<FeedbackControl>();
		GameObject stars = ui("RatingBar", bar.gameObject);
		bar.ratingBar = stars.AddComponent<RatingBar>();
		for (int i = 1; i <= 5; i++) {
			// The loop counter is copied first, so each star's lambda keeps its own value from 1
			// to 5. If the lambdas captured i itself, they would all see 6 once the loop ends.
			int rating = i;
			button("Star" + i, stars, () => bar.onRatingSet(rating));
		}
		bar.description = text("Description", bar.gameObject, "How do you like the game?");
		bar.helper = text("Helper", bar.gameObject, "Tap a star");
		bar.descGood = "Glad you like it!";
		bar.descBad = "Sorry to hear that.";
		bar.helperGood = "Would you rate it in the store?";
		bar.HelperBad = "What should we improve?";
		bar.optionTextGood = new[] { "Rate now", "Later", "Never ask again" };
		bar.optionTextBad = new[] { "Too hard", "Too easy", "Something else" };
		// There are three option toggles. Each has its label as a child and starts hidden, and all
		// of them report to onToggle.
		bar.options = new Toggle[3];
		bar.optionLabels = new Text[3];
		for (int i = 0; i < 3; i++) {
			bar.options[i] = toggle("Option" + (i + 1), bar.gameObject, bar.onToggle);
			bar.optionLabels[i] = text("OptionLabel" + (i + 1), bar.options[i].gameObject, "");
			bar.options[i].gameObject.SetActive(false);
		}
		bar.offsetRating = 120;
		bar.offsetOptions = 300;
		// Both curves rise from 0 to 1 over the first half second.
		bar.showRatingAnim = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1));
		bar.showFeedbackAnim = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1));
		bar.gameObject.SetActive(false);
		return bar;
	}

	// The path's pieces: plain segments of small dots, kept as prefabs.
	static void segments(DotMaker maker) {
		// The pad is a live object at y = -3 with a child named end at its origin. The start
		// checkpoint text is 0.6 below it, at world y = -3.6.
		GameObject pad = make("Pad", null, 0, -3);
		pad.AddComponent<SegmentControl>();
		make("end", pad);
		maker.padSegment = pad;
		maker.startCheckpoint = make("StartCheckpoint", pad, 0, -0.6f).AddComponent<TextMesh>();

		// These map a dot's index to its local position, 0.7 apart in y. In wave, x =
		// 0.4·sin(iπ/4), so i = 2 gives 0.4 and i = 6 gives -0.4. In zigzag, odd indices sit at x
		// = 0.5 and even ones at 0.
		Func<int, Vector2> straight = i => new Vector2(0, 0.7f * i);
		Func<int, Vector2> wave = i => new Vector2(0.4f * Mathf.Sin(i * Mathf.PI / 4), 0.7f * i);
		Func<int, Vector2> zigzag = i => new Vector2(i % 2 * 0.5f, 0.7f * i);
		// Six straight dots, with the sixth, named end, at y = 4.2.
		maker.startPathPrefab = path("StartPath", 1, 6, straight);
		// Both have crosses off the line. PathWave's cross is at (1.1, 3.5) and PathZigzag's at
		// (-0.9, 2.8).
		maker.pathPrefabs = new[] { path("PathWave", 1, 8, wave, 1.1f, 3.5f), path("PathZigzag", 2, 8, zigzag, -0.9f, 2.8f) };
		maker.pathPrefabsZen = new[] { path("PathZen", 1, 8, wave) };

		// The region has four rows of paired dots at x = ±0.35. Both dots in a row share that
		// row's index and have groupCount 2. An end dot sits at y = 3.5 with index 5, the branch
		// dots are at row 2 and a cross is at (-1.6, 2.1).
		GameObject region = segment("Region", 1, 0.35f, 0.35f);
		for (int row = 1; row <= 4; row++) {
			dot(region, "dot", -0.35f, 0.7f * row, row, 2);
			dot(region, "dot", 0.35f, 0.7f * row, row, 2);
		}
		dot(region, "end", 0, 3.5f, 5);
		branchDots(region, 0.7f * 2, 2);
		cross(region, -1.6f, 2.1f);
		// The region becomes a prefab only after all its children are added, so the whole tree
		// leaves the world at once.
		maker.regionPrefabs = new[] { Engine.MakePrefab(region) };

		// The first dot of a bonus brings out the hidden rest.
		GameObject bonus = path("Bonus", 1, 8, wave);
		// path is already a prefab, and its children come in order: dot1 to dot7, then end, then
		// the two branch dots. i > 0 makes every child except dot1 start invisible, the branch
		// dots included.
		for (int i = 0; i < bonus.transform.childCount; i++) bonus.transform.GetChild(i).GetComponent<DotControl>().invisibleInitially = i > 0;
		// Find matches only a direct child's exact name.
		bonus.transform.Find("dot1").GetComponent<DotControl>().triggerAppear = true;
		maker.bonusPrefabs = new[] { bonus };

		maker.leftBranchPrefabs = new[] { branch("BranchLeft", -1) };
		maker.rightBranchPrefabs = new[] { branch("BranchRight", 1) };

		GameObject checkpoint = make("Checkpoint");
		checkpoint.AddComponent<SpriteRenderer>();
		CheckpointControl control = checkpoint.AddComponent<CheckpointControl>();
		control.checkpointText = make("number", checkpoint).AddComponent<TextMesh>();
		// The checkpoint's end marker is 1 above its centre, and its number text sits at its
		// centre.
		control.endTransform = make("end", checkpoint, 0, 1f).transform;
		maker.checkpointDot = Engine.MakePrefab(checkpoint);

		// Each group has one prefab, so each weight array holds a single 1.
		maker.regionPrefs = new float[] { 1 };
		maker.bonusPrefs = new float[] { 1 };
		maker.branchPrefs = new float[] { 1 };
		// Three rows of three. Each row sums to 1: 0.3 + 0.3 + 0.4, 0.5 + 0 + 0.5, and 0.7 + 0.3 +
		// 0.
		maker.transitionProbs = new[] {
			new DotMaker.Probability { prob = new[] { 0.3f, 0.3f, 0.4f } },
			new DotMaker.Probability { prob = new[] { 0.5f, 0f, 0.5f } },
			new DotMaker.Probability { prob = new[] { 0.7f, 0.3f, 0f } }
		};
		maker.dotLevels = new[] { 0, 0, 40, 100, 200 };
		maker.dotLevelsScore = new[] { 0, 0, 40, 100, 200 };
		maker.dotLevelsTimed = new[] { 0, 0, 30, 60, 120 };
		// The Zen list has four entries, one fewer than the other three lists.
		maker.dotLevelsZen = new[] { 0, 0, 50, 150 };
		maker.branchInterval = 30;
	}

	static GameObject segment(string name, int level, float left, float right) {
		GameObject g = make(name);
		SegmentControl control = g.AddComponent<SegmentControl>();
		control.level = level;
		control.leftBound = left;
		control.rightBound = right;
		// Every segment gets two equal weights.
		control.segmentPrefs = new float[] { 1, 1 };
		return g;
	}

	/// <summary>A line of dots indexed from 1, the last one named end, with branch dots beside dot 3
	/// and a cross where one is given.</summary>
	static GameObject path(string name, int level, int count, Func<int, Vector2> at, float crossX = 0, float crossY = 0) {
		GameObject g = segment(name, level, 0.5f, 0.5f);
		// With count 8, the dots are named dot1 to dot7 and then end, each with index equal to its
		// position in the line.
		for (int i = 1; i <= count; i++) dot(g, i == count ? "end" : "dot" + i, at(i).x, at(i).y, i);
		// The branch dots sit level with dot 3 and share its index. On a straight line that is y =
		// 2.1.
		branchDots(g, at(3).y, 3);
		// A cross is placed only when crossX is not zero, so one at x = 0 cannot be asked for.
		if (crossX != 0) cross(g, crossX, crossY);
		return Engine.MakePrefab(g);
	}

	static void branchDots(GameObject segment, float y, int index) {
		// The branch dots are named by DotMaker's constants and start inactive, one 0.7 to each
		// side.
		dot(segment, DotMaker.BRANCH_LEFT, -0.7f, y, index).gameObject.SetActive(false);
		dot(segment, DotMaker.BRANCH_RIGHT, 0.7f, y, index).gameObject.SetActive(false);
	}

	static GameObject branch(string name, int side) {
		// A left branch (side -1) gets leftBound 1.4 and rightBound 0, and a right branch the
		// mirror. Its two dots step out to x = ±0.7 and then ±1.4.
		GameObject g = segment(name, 1, side < 0 ? 1.4f : 0, side > 0 ? 1.4f : 0);
		g.GetComponent<SegmentControl>().branchScore = 5;
		dot(g, "dot1", side * 0.7f, 0.2f, 1);
		dot(g, "dot2", side * 1.4f, 0.4f, 2);
		return Engine.MakePrefab(g);
	}

	public static DotControl dot(GameObject parent, string name, float x, float y, int index, int group = 1) {
		GameObject g = make(name, parent, x, y);
		// Dots and crosses are told apart by tag.
		g.tag = "Dot";
		g.AddComponent<SpriteRenderer>();
		g.AddComponent<CircleCollider2D>().radius = 0.25f;
		DotControl d = g.AddComponent<DotControl>();
		d.localIndex = index;
		d.groupCount = group;
		return d;
	}

	static void cross(GameObject parent, float x, float y) {
		GameObject g = make("cross", parent, x, y);
		g.tag = "Cross";
		g.AddComponent<SpriteRenderer>();
		g.AddComponent<CircleCollider2D>().radius = 0.25f;
		g.AddComponent<CrossControl>();
	}

	static GameObject promoBar() {
		PromoBarControl bar = ui("PromoBar").AddComponent<PromoBarControl>();
		bar.ANDROID_GS_URL = "https://play.google.com/store/apps/details?id=com.example.promo1";
		bar.IOS_GS_URL = "https://itunes.apple.com/us/app/promo1/id000000001?mt=8";
		bar.ANDROID_UM_URL = "https://play.google.com/store/apps/details?id=com.example.promo2";
		bar.IOS_UM_URL = "https://itunes.apple.com/us/app/promo2/id000000002?mt=8";
		button("PromoWordMint", bar.gameObject, bar.launchFTDPage);
		button("PromoGoonSchool", bar.gameObject, bar.launchGSPage);
		button("PromoUnmind", bar.gameObject, bar.launchUMPage);
		PlatformSelector platform = bar.gameObject.AddComponent<PlatformSelector>();
		platform.androidItem = image("AndroidBadge", bar.gameObject).gameObject;
		platform.iosItem = image("IosBadge", bar.gameObject).gameObject;
		// The Android badge shows and the iOS one starts hidden.
		platform.iosItem.SetActive(false);
		return bar.gameObject;
	}

	static void dialogs() {
		DialogManager manager = ui("DialogManager").AddComponent<DialogManager>();
		// One hidden screen with a ReferenceCounter is shared by all three dialogs' fade
		// transitions.
		ReferenceCounter screen = image("DialogScreen").gameObject.AddComponent<ReferenceCounter>();
		screen.gameObject.SetActive(false);
		manager.dialog1Btn = dialog("Dialog1", screen, "Center");
		manager.dialog2Button = dialog("Dialog2", screen, "Left", "Right");
		// With no side names given, the Progress dialog gets a message but no buttons.
		manager.progress = dialog("Progress", screen);
	}

	static Dialog dialog(string name, ReferenceCounter screen, params string[] buttons) {
		GameObject g = ui(name);
		Dialog d = g.AddComponent<Dialog>();
		FadeTransition fade = g.AddComponent<FadeTransition>();
		fade.canvas = g.AddComponent<CanvasGroup>();
		fade.fadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1));
		fade.hasFadeOut = true;
		fade.optScreen = screen;
		d.transition = fade;
		d.message = text(name + "Message", g, "");
		foreach (string side in buttons) {
			// Any name other than Left or Right wires the centre button. The cast gives the
			// conditional a delegate type, since bare method groups have none.
			UnityAction click = side == "Left" ? d.onLeftButtonClick : side == "Right" ? (UnityAction)d.onRightButtonClick : d.onCenterButtonClick;
			Button b = button(name + side, g, click);
			// Each label is a child of its button.
			Text label = text(name + side + "Text", b.gameObject, "");
			if (side == "Left") { d.leftButton = b; d.leftText = label; }
			if (side == "Center") { d.centerButton = b; d.centerText = label; }
			if (side == "Right") { d.rightButton = b; d.rightText = label; }
		}
		g.SetActive(false);
		return d;
	}

	/// <summary>The two spinners that SocialControl starts by name, under one progress object.</summary>
	static GameObject spinners(GameObject parent) {
		// The spinners' images start disabled, each with a ProgressAnimator.
		GameObject progress = ui("Progress", parent);
		foreach (string name in new[] { "ProgressLeaderboard", "ProgressAchievements" }) {
			Image spinner = image(name, progress);
			spinner.enabled = false;
			spinner.gameObject.AddComponent<ProgressAnimator>();
		}
		return progress;
	}

	static GameObject make(string name, GameObject parent = null, float x = 0, float y = 0) {
		GameObject g = new GameObject(name);
		// Setting the parent keeps the world position. The next line then overwrites it, so x and
		// y are always relative to the parent, and z is always 0.
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static GameObject ui(string name, GameObject parent = null) {
		GameObject g = make(name, parent);
		// Adding a RectTransform replaces the plain Transform and keeps its place in the tree.
		g.AddComponent<RectTransform>();
		return g;
	}

	static Text text(string name, GameObject parent, string value) {
		Text t = ui(name, parent).AddComponent<Text>();
		t.text = value;
		return t;
	}

	static Image image(string name, GameObject parent = null) { return ui(name, parent).AddComponent<Image>(); }

	static Button button(string name, GameObject parent, UnityAction onClick) {
		Button b = ui(name, parent).AddComponent<Button>();
		// The listener is the only thing wired here, so a click runs just that one method.
		b.onClick.AddListener(onClick);
		return b;
	}

	static Toggle toggle(string name, GameObject parent, UnityAction<bool> onChange) {
		Toggle t = ui(name, parent).AddComponent<Toggle>();
		t.onValueChanged.AddListener(onChange);
		return t;
	}
}
