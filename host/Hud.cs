/*
 * Builds the prefab registered as "GameUI/Game UI": a root holding the panel manager and GameFlow,
 * the gameplay HUD, the pause panel with its gallery panel and restart confirmation, two generic
 * dialogs and the results screen. Buttons get their target script and a method name as a string,
 * so these strings must match the method names on GameFlow and the panel scripts.
 */
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>The "GameUI/Game UI" prefab: the in-level HUD, pause panel, dialogs and results screen.</summary>
	public static class Hud
	{
		public static GameObject Build()
		{
			GameObject root = Obj("Game UI");
			UIPanelManager panels = root.Add<UIPanelManager>();
			GameObject flowObj = Obj("GameFlow", root);
			// GameFlow is created first because the buttons and the tutorialRoot, dialog and
			// unlockDialog fields below all point at it.
			GameFlow flow = flowObj.Add<GameFlow>();

			GameObject panel = Obj("Panel Gameplay", root);
			GameObject tutorial = Obj("Tutorial", panel);
			foreach (string part in new[] { "Background", "Blocker" })
				Sprite(part, tutorial);
			// The tutorial has three layouts under one root: text only, image only, and text with
			// image.
			Obj("Button", tutorial).Add<UIButton>();
			Label("Text", Obj("TextOnly", tutorial));
			Sprite("Image", Obj("ImageOnly", tutorial));
			GameObject textAndImage = Obj("TextAndImage", tutorial);
			Label("Text", textAndImage);
			Sprite("Image", textAndImage);
			flow.tutorialRoot = tutorial;

			GameObject health = Obj("Health", panel);
			health.Add<HeartMeterThrob>();
			Sprite("Health Fill", health);
			GameObject ink = Obj("Ink", panel);
			Sprite("Ink Fill", ink);
			// Both ink messages start hidden.
			Label("Ink Failure", ink, "Not enough ink").gameObject.SetActive(false);
			Label("Ink Full", ink, "Ink full").gameObject.SetActive(false);
			GameObject size = Obj("Size", panel);
			Sprite("Size Fill", size);
			Label("Size Level", size, "1");
			Label("Score", panel, "0").gameObject.Add<ScoreUI>();
			Label("Combo", panel).gameObject.Add<ComboUI>();
			// Popup returns the count label, so the displayers sit on the label, not on the popup
			// root.
			Popup(panel, "Gallery Popup").Add<GalleryCountDisplayer>();
			Popup(panel, "Treasure Popup").Add<GalleryTreasureDisplayer>();
			Button("Pause Button", panel, flow, "Pause");

			GameObject pause = Obj("Panel Pause", root);
			UIPanel pauseUIPanel = pause.Add<UIPanel>();
			// The sliding Pause Panel sits at (-3, 2.5) under Panel Pause and holds the pause
			// buttons.
			GameObject pausePanel = Obj("Pause Panel", pause, -3f, 2.5f, 0f);
			Obj("FX Slider", pause).Add<UISlider>();
			Obj("Music Slider", pause).Add<UISlider>();
			PausePanel slidingPanel = pausePanel.Add<PausePanel>(p => p.parentPanelObject = pause);
			GameObject activator = Obj("Activate If Paused", pause);
			// The activator stays inactive while its panel manager and the pause UIPanel are
			// linked.
			activator.SetActive(false);
			activator.Add<ActivatePanelIfTimePaused>(a =>
			{
				a.Manager = panels;
				a.Panel = pauseUIPanel;
			});
			Button("Resume", pausePanel, flow, "Resume");
			// The tap goes to a PanelLauncher on the Pause Panel, set to open the gallery, through
			// its PauseAndLaunch method.
			Button("Gallery", pausePanel, pausePanel.Add<PanelLauncher>(l =>
			{
				l.GameFlow = flow;
				l.PanelManager = panels;
				l.GoToPanel = PanelLauncher.Panel.Gallery;
			}), "PauseAndLaunch");
			// The panel the launcher brings in; its way back slides the pause panel in again.
			GameObject gallery = Obj("Panel Gallery", root);
			gallery.Add<UIPanel>();
			Button("Back", gallery, slidingPanel, "SlideIn");
			// The gallery panel is hidden until launched; its Back button calls SlideIn on the
			// sliding pause panel.
			gallery.SetActive(false);
			Button("Menu", pausePanel, flow, "Menu");
			GameObject confirm = Obj("ConfirmDialogue", root);
			confirm.Add<DialogueTracker>();
			Button("Yes", confirm, confirm.Add<DismissResetDialogAndDoYes>(), "Click");
			Button("No", confirm, confirm.Add<DismissResetDialogue>(), "DoCancel");
			// Restart only brings up the confirmation; its Yes and No scripts live on the dialogue
			// object itself.
			Button("Restart", pausePanel, pausePanel.Add<BringUpResetDialogue>(b => b.Dialog = confirm), "Click");

			// Each dialog gets its own GenericDialog with its own title, body and buttons.
			flow.dialog = Dialog(Obj("Dialog", root));
			flow.unlockDialog = Dialog(Obj("Unlock Dialog", root));

			GameObject results = Obj("Results", root);
			ResultsScreen screen = results.Add<ResultsScreen>(r =>
			{
				// The set callback runs right after AddComponent, so every label, sprite and
				// particle system here is created as a child of the results object.
				r.Obj_LEVELTEXT = Label("Level Text", results).gameObject;
				r.Obj_LEVEL = Label("Level", results).gameObject;
				r.scoreText = Label("Score", results);
				r.bestScoreLabel = Label("Best Score Label", results, "Best");
				r.bestScoreText = Label("Best Score", results);
				r.highscoreText = Label("New High Score", results, "New high score!");
				r.scoreStarTwoText = Label("Star Two Score", results);
				r.scoreStarThreeText = Label("Star Three Score", results);
				r.starTwo = Sprite("Star Two", results).gameObject;
				r.starThree = Sprite("Star Three", results).gameObject;
				r.starOneParticles = Obj("Star One Particles", results).Add<ParticleSystem>();
				r.starTwoParticles = Obj("Star Two Particles", results).Add<ParticleSystem>();
				r.starThreeParticles = Obj("Star Three Particles", results).Add<ParticleSystem>();
				r.LevelSfx = Clip("LevelSfx", 0.5f);
				r.TimeSfx = Clip("TimeSfx", 0.5f);
				r.UnharmedSfx = Clip("UnharmedSfx", 0.5f);
				r.TreasureSfx = Clip("TreasureSfx", 0.5f);
				r.FoodPercSfx = Clip("FoodPercSfx", 0.5f);
				r.FoodStarsSfx = Clip("FoodStarsSfx", 0.5f);
				r.ComboSfx = Clip("ComboSfx", 0.5f);
				r.ComboAchievedSfx = Clip("ComboAchievedSfx", 0.5f);
			});
			Button("Next", results, flow, "NextLevel");
			Button("Replay", results, flow, "Replay");
			Button("Menu", results, flow, "Menu");
			// Hidden only after its buttons are added, so the results screen starts invisible.
			results.SetActive(false);
			return root;
		}

		static GameObject Popup(GameObject panel, string name)
		{
			GameObject popup = Obj(name, panel);
			// The timer sits on the popup root and the growing count below it; the whole popup
			// starts hidden.
			popup.Add<GalleryHUDTimer>();
			GameObject count = Label("Count", popup).gameObject;
			count.Add<GalleryCountGrower>(g =>
			{
				g.StartSize = 1f;
				g.SizePerSecond = 0.1f;
			});
			popup.SetActive(false);
			return count;
		}

		public static GenericDialog Dialog(GameObject dialog)
		{
			// The component is added before the buttons because each button invokes a method on
			// it.
			GenericDialog generic = dialog.Add<GenericDialog>(d =>
			{
				d.titleText = Label("Title", dialog);
				d.bodyText = Label("Body", dialog);
			});
			// Yes and No call YesClicked and NoClicked on the same dialog and are stored as
			// GameObjects.
			generic.yesButton = Button("Yes Button", dialog, generic, "YesClicked").gameObject;
			generic.noButton = Button("No Button", dialog, generic, "NoClicked").gameObject;
			return generic;
		}
	}
}
