// The options, language, tutorial and extras jobs of the main menu.
using System.IO;
using Xunit;
using static GameRun;

public class OptionsTests
{
	const string NoIntro = "playVideo=0\n";

	/// <summary>
	/// Returns the screen dump that follows the first occurrence of marker, up to the next "\nlevel
	/// 0".
	/// </summary>
	static string Screen(string output, string marker)
	{
		string rest = After(output, marker);
		return rest.Substring(0, rest.IndexOf("\nlevel 0"));
	}

	[Fact]
	public void ApplySavesBackDropsAndANewStartReadsThemBack()
	{
		string prefs = NewPrefs(NoIntro);
		string output = Play(string.Join("\n", "wait 0.1", "click Options", "click Jouabilité",
			"click Caméra Inversée : Non", "click Appliquer", "click Mouvement de tête : Oui", "click Retour",
			"click Jouabilité", "screen", "click Retour", "click Vidéo", "click Flou de mouvement : Non", "click Appliquer",
			"screen", "click OK", "click Retour", "click Audio", "slide #1 80", "click Appliquer", ""), prefs);
		// The run of button sounds picks the Jouabilité screen dumped after coming back to it.
		// Each label shows the current value and a click toggles it: the camera change is applied
		// and kept, while the head-bob toggle, left by Retour without applying, returns to Oui.
		string gameplay = Screen(output, "sound: ButtonOK\nsound: ButtonOK\nsound: ButtonOK\nsound: ButtonReturn\nsound: ButtonOK\n");
		Seen(gameplay, "Caméra Inversée : Oui", "Mouvement de tête : Oui");
		// Applying motion blur shows a restart warning, and the prefs file then holds the applied
		// values plus the music volume of 80.
		Seen(output, "Attention !", "Vous devez redémarrer le jeu pour prendre en compte l'option de flou de mouvement");
		string saved = File.ReadAllText(prefs);
		Seen(saved, "ReverseCamera=1", "Headbobbing=1", "MotionBlur=1", "VolumeMusic=80");

		// A second start with the same prefs file must show the saved values again.
		string again = Play("wait 0.1\nclick Options\nclick Jouabilité\nscreen\nclick Retour\nclick Audio\nscreen\n", prefs);
		Seen(again, "Caméra Inversée : Oui", "Volume Musique :  80");
	}

	[Fact]
	public void VideoApplySetsQualityAndResolution()
	{
		// Slider 3 set to 1 gives quality 1, shown as "Bas", and slider 5 set to 1 gives 1280 x
		// 720 windowed. Neither asks for a restart.
		string output = Play("wait 0.1\nclick Options\nclick Vidéo\nslide #3 1\nslide #5 1\nclick Appliquer\nscreen\n", NewPrefs(NoIntro));
		Seen(output, "quality: 1", "resolution: 1280 x 720 windowed", "Graphisme : Bas", "Résolution : 1280  x  720");
		Assert.DoesNotContain("Attention !", output);
	}

	[Fact]
	public void LanguageAppliedTurnsMenuAndServerRoomToEnglish()
	{
		string prefs = NewPrefs(NoIntro);
		// Clicking the language and subtitle labels toggles them, and after applying, the later
		// buttons must be clicked by their English names, Back and Play. A new start with the same
		// prefs opens the lobby in English.
		string output = Play("wait 0.1\nclick Options\nclick Langues\nclick Langue : Français\nclick Sous-titres : Anglais\nclick Appliquer\nscreen\nclick Back\nclick Back\nclick Play\nscreen\n", prefs);
		string page = Screen(output, "sound: ButtonOK\nsound: ButtonOK\nsound: ButtonOK\nsound: ButtonOK\nsound: ButtonOK\n");
		Seen(page, "Language : English", "Subtitles : French");
		string room = Screen(output, "sound: ButtonReturn\nsound: ButtonReturn\nsound: ButtonOK\n");
		Seen(room, "Join game", "Create game", "Game name", "Max players", "Nickname :", "Back");
		Seen(File.ReadAllText(prefs), "Language=1", "Subtitles=1");
		string lobby = Play("wait 0.1\nclick Play\nclick Create\nscreen\n", prefs);
		Seen(lobby, "You created a server", "Button \"Start\"", "Label \"Nickname :\"", "Button \"Back\"");
	}

	[Fact]
	public void TutorialArrowsWrapAndTheNextVisitStartsOnPageOne()
	{
		// From the first page, #2 moves forward and wraps back to TutorialFR after three pages,
		// and #3 moves back to YoungControlsFR. The piece after Retour holds its ButtonReturn
		// sound and shows page one again.
		string output = Play("wait 0.1\nclick Didacticiel\nclick #2\nscreen\nclick #2\nclick #2\nscreen\nclick #3\nscreen\nclick Retour\nclick Didacticiel\nscreen\n", NewPrefs(NoIntro));
		string[] screens = output.Split("\nlevel 0");
		Assert.Contains("StranglerControlsFR", screens[0]);
		Assert.Contains("TutorialFR", screens[1]);
		Assert.Contains("YoungControlsFR", screens[2]);
		Assert.Contains("TutorialFR", screens[3]);
		Seen(screens[3], "sound: ButtonReturn");
	}

	[Fact]
	public void CreditsThenPicturesUntilAKeyAndCinematicWithVoiceAndSubtitles()
	{
		// The credits picture screen comes after 10.5 s and the key ends the credits. The
		// cinematic shows its subtitle at 1.5 s and has ended, back on the Extras menu with its
		// music, 14 s later.
		string output = Play("wait 0.1\nclick Extras\nclick Crédits\nwait 10.5\nscreen\npress k\nwait 0.1\nclick Cinématique\nwait 1.5\nscreen\nwait 14\nscreen\n", NewPrefs(NoIntro));
		Seen(output, "movie: Credits", "sound: MusicCredits", "movie: CreditsPictures");
		Seen(Screen(output, "movie: CreditsPictures"), "Texture \"CreditsPictures\"");
		string cinematic = After(output, "movie: Cinematic");
		Seen(cinematic, "The manor is quiet tonight.");
		Assert.Contains("sound: VoiceFrench", After(output, "sound: MusicMenu"));
		string end = After(cinematic, "\nlevel 0");
		Seen(end, "sound: MusicMenu", "Button \"Cinématique\"");
	}

	[Fact]
	public void SensitivityKeepsItsOffsetAndTheIntroChoiceDecidesTheNextStart()
	{
		string prefs = NewPrefs(NoIntro);
		// Slider 4 set to 7.4 is saved as 8. Clicking the intro label, which shows "Désactiver",
		// saves playVideo=1, so the next start plays the logo.
		Play("wait 0.1\nclick Options\nclick Jouabilité\nslide #4 7.4\nclick Cinématique d'intro : Désactiver\nclick Appliquer\n", prefs);
		Seen(File.ReadAllText(prefs), "Sensitivity=8", "playVideo=1");
		Seen(Play("wait 0.1\nscreen\n", prefs), "movie: Logo");
	}

	[Fact]
	public void ServerRoomCutsLongNamesAndRefusesSeedsOutOfRange()
	{
		// A name longer than 20 characters is cut to its first 20. A seed of 20000000 is refused
		// and the field keeps "123456", "12ab" is refused as well, and 0 is accepted.
		string output = Play("wait 0.1\nclick Jouer\ntype txtfGameName A name far too long for the field\ntype txtfMapSeed 20000000\nscreen\ntype txtfMapSeed 12ab\ntype txtfMapSeed 0\nscreen\n", NewPrefs(NoIntro));
		string[] screens = output.Split("\nlevel 0");
		Assert.Contains("TextField \"A name far too long \"", screens[0]);
		Assert.Contains("TextField \"123456\" style=textfield name=txtfMapSeed", screens[0]);
		Assert.Contains("TextField \"0\" style=textfield name=txtfMapSeed", screens[1]);
	}
}
