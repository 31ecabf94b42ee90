/*
 * Holds one shared table from UI text keys to two strings, French at index 0 and English at index
 * 1. The first Start on any instance fills it, and the static flag makes every later instance skip
 * the loading. GetLocalizedWord picks the string by menu_script.Language, so that value must be 0
 * or 1. An unknown key returns an empty string. The dictionary is null until that first Start, so
 * AddWord and GetLocalizedWord only work after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanguageManager : MonoBehaviour 
{
	// Check if the dictionnary is loaded
	private static bool m_bLoaded = false;
	
	/// <summary>
	/// Created only inside Start; null before the first Start runs.
	/// </summary>
	public static IDictionary<string, string[]> m_Dictionary = null;
	 
	void Start () 
	{
		if (m_bLoaded == false)
		{
			// The flag is set before the words are added, so this block runs at most once per
			// process.
			m_bLoaded = true;
			m_Dictionary = new Dictionary<string, string[]>();
			
			// The argument order fixes the index: French goes to slot 0 and English to slot 1.
			AddWord ("grBtnBack", 			"Retour", 	"Back");
			AddWord ("grBtnQuit", 			"Quitter", 	"Quit");
			AddWord ("grBtnJoin", 			"Rejoindre", "Join");
			AddWord ("grBtnCreate", 		"Créer", 	"Create");
			AddWord ("grBtnStart", 			"Démarrer", "Start");
			AddWord ("grBtnReady",			"Prêt(e)", 	"Ready");
			AddWord ("grBtnSend",			"Envoyer", 	"Send");
			
			AddWord ("grBtnAlertOK",		"OK",		 "OK");
			
			AddWord ("grLblNickname", 		"Pseudonyme :", 		"Nickname :");
			AddWord ("grLblGameName", 		"Nom de la partie", 	"Game name");
			AddWord ("grLblMaxPlayers", 	"Joueurs maximum", 		"Max players");
			AddWord ("grLblMapSeed", 		"Seed", 				"Seed");
			
			AddWord ("grLblJoinTitle", 		"Rejoindre une partie", "Join game");
			AddWord ("grLblCreateTitle", 	"Créer une partie", 	"Create game");
			
			// The second argument on the next line is the English text for this key.
			AddWord ("grLblInfoNotReady", 	"Vous pourrez démarrer la partie quand le nombre minimum de joueurs sera atteint et qu'ils seront tous prêts.", 
										 	"You will be able to start the game when there will be enough players, and they are all ready.");
			
			AddWord ("grLblLobbySeed", 	"Seed : ", "Seed : ");
			
			AddWord ("grLblLobbyGameType", 	"Source : ", "Source : ");
			
			AddWord ("grBoxAlert", 		"Une erreur est survenue", 	"An error occured");
			
			AddWord ("grLblStarting", 	"Lancement...", 			"Starting...");
			
			// The leading space lets this text sit right after a name, e.g. name + " joined the
			// game".
			AddWord ("msgJoin",			" a rejoint la partie", 	" joined the game");
			AddWord ("msgYouJoin", 		"Vous avez rejoint la partie", 	"You joined the game");
			AddWord ("msgLeave", 		" a quitté la partie", 		" left the game");
			AddWord ("msgCreate", 		"Vous avez créé un serveur", "You created a server");
			
			AddWord ("msgErrorTitle", 		"Erreur", 	"Error");
			AddWord ("msgErrorNoSlot", 		"Serveur plein.", 	"No slot available.");
			AddWord ("msgErrorBanned", 		"Vous êtes banni(e) de ce serveur.", 	"You are banned on this server.");
			AddWord ("msgErrorNoConnection", 		"Impossible de se connecter au serveur.", 	"Can't connect to host.");
			AddWord ("msgErrorUnknown", 		"Erreur inconnue", "Unknown error while trying to connect to host");
			
			AddWord ("msgErrorConnectTitle", 		"Hôte déconnecté", 	"Host disconnected");
			AddWord ("msgErrorConnectContent", 		"L'hôte de votre partie est parti.", 	"The host of the game you were into has left.");
			
			AddWord ("msgErrorCantJoinTitle", 		"Jeu déjà démarré", 	"Game already started");
			AddWord ("msgErrorCantJoinContent", 		"La partie que vous tentez de rejoindre a déjà démarré.", 	
					                                                                                            "The game you are trying to join has already started.");
		}
	}
	
	// add an element to the dictionary
	public static void AddWord (string _key, string _frenchWord, string _englishWord)
	{
		// A duplicate key keeps its first pair; adding it again never overwrites.
		if (!m_Dictionary.ContainsKey( _key ))
		{	
			// The index in this array is the language number used by GetLocalizedWord.
			string[] m_words = {_frenchWord, _englishWord};
			m_Dictionary.Add(_key, m_words);
		}
	}
	
	// return the word to display
	public static string GetLocalizedWord(string _key)
	{
		// Keys not in the table give string.Empty instead of throwing.
		if (m_Dictionary.ContainsKey(_key))
		{
			// Example: with Language 1, "grBtnBack" returns "Back"; with 0 it returns "Retour".
			return m_Dictionary[_key][menu_script.Language];
		}
		
		return string.Empty;
	}
}
