// The main-menu jobs, played from the start as a user does.
using System.IO;
using Xunit;
using static GameRun;

public class MainMenuTests
{
	const string NoIntro = "playVideo=0\n";

	[Fact]
	public void IntroPlaysLogoThenCinematicWithSubtitlesAndAKeySkipsIt()
	{
		// Screens are cut apart at "level 0". At 4.5 s no subtitle shows yet, at 5.5 s it does, a
		// mouse click leaves the cinematic playing, and only the key press brings the menu music
		// and the menu.
		string output = Play("wait 4.5\nscreen\nwait 1\nscreen\npress mouse0\nwait 0.2\nscreen\npress k\nwait 0.2\nscreen\n");
		Seen(output, "movie: Logo", "movie: Cinematic", "sound: VoiceFrench");
		string first = After(output, "sound: VoiceFrench");
		Assert.DoesNotContain("The manor is quiet tonight.", first.Substring(0, first.IndexOf("level 0")));
		string second = After(first, "level 0");
		Assert.Contains("The manor is quiet tonight.", second.Substring(0, second.IndexOf("level 0")));
		string afterClick = After(second, "level 0");
		Assert.Contains("Texture \"Cinematic\"", afterClick.Substring(0, afterClick.IndexOf("level 0")));
		string menu = After(afterClick, "sound: MusicMenu");
		Seen(menu, "Button \"Jouer\"");
		Assert.DoesNotContain("Cinematic", menu);
	}

	[Fact]
	public void IntroShowsTheChosenSubtitleLanguageAndIsLeftOutWhenTurnedOff()
	{
		// Language=1 plays the English voice and Subtitles=1 shows French subtitles. playVideo=0
		// leaves out the logo and cinematic, so the menu and its music come at once.
		string french = Play("wait 5.5\nscreen\n", NewPrefs("Subtitles=1\nLanguage=1\n"));
		Seen(french, "sound: VoiceEnglish", "Le manoir est calme ce soir.");
		string off = Play("wait 0.1\nscreen\n", NewPrefs(NoIntro));
		Assert.DoesNotContain("movie: Logo", off);
		Seen(off, "sound: MusicMenu", "Button \"Jouer\"");
	}

	[Fact]
	public void MenuButtonsLeadToTheirScreensAndBackReturns()
	{
		string output = Play("wait 0.1\nclick Jouer\nscreen\nclick Retour\nclick Options\nscreen\nclick Retour\nclick Didacticiel\nscreen\nclick Retour\nclick Extras\nscreen\nclick Retour\nscreen\n", NewPrefs(NoIntro));
		// Each menu button logs a ButtonOK sound, so every slice starts after the next one and
		// ends at the screen dump that follows it.
		string play = After(output, "sound: ButtonOK");
		Seen(play.Substring(0, play.IndexOf("level 0")), "Rejoindre une partie", "Créer une partie");
		string options = After(play, "sound: ButtonOK");
		Seen(options.Substring(0, options.IndexOf("level 0")), "Jouabilité", "Vidéo", "Langues");
		string tutorial = After(options, "sound: ButtonOK");
		Seen(tutorial.Substring(0, tutorial.IndexOf("level 0")), "TutorialFR", "style=rightArrowSlection");
		string extras = After(tutorial, "sound: ButtonOK");
		Seen(extras.Substring(0, extras.IndexOf("level 0")), "Crédits", "Cinématique");
		string back = After(extras, "sound: ButtonReturn");
		Seen(back, "Button \"Jouer\"");
	}

	[Fact]
	public void QuitEndsTheStart()
	{
		// After the quit, the later wait and screen commands must print nothing: there is no
		// second screen dump in the output.
		string output = Play("wait 0.1\nclick Quitter\nwait 5\nscreen\n", NewPrefs(NoIntro));
		Seen(output, "quit");
		Assert.DoesNotContain("level 0\nlevel 0", output);
		Assert.DoesNotContain("#0", output);
	}
}
