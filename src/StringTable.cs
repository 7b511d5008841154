/*
 * Loads language tables from the Localization resources and picks the active one, which the static
 * GetString reads. Init deserializes each JSON TextAsset into a LanguageConfig. If there are none,
 * it builds an English table, tries to save it as defaultLanguage.json in streaming assets, and
 * uses it. Otherwise it starts from the table named "Default" and switches to one named after
 * Application.systemLanguage. Until Init has run, GetString returns an empty string.
 */
using Application = UnityEngine.Application;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System;

public class StringTable : MonoBehaviour {
    private List<LanguageConfig> allLanguageFiles;
    /// <summary>
    /// Static and shared by all instances, so the most recent Init decides the active table.
    /// </summary>
    static private Dictionary<StringTableEnum, string> currentDictionary;

    public void Init() {
        this.allLanguageFiles = new List<LanguageConfig>();

        // Used only for writing the default file, while language files are read from Resources.
        string path = Path.Combine(Application.streamingAssetsPath, "Localization");

        TextAsset[] textAssets = Resources.LoadAll<TextAsset>("Localization");

        foreach (TextAsset textAsset in textAssets) {
            // Each file holds a language name and a table whose keys Newtonsoft maps to
            // StringTableEnum members.
            LanguageConfig config = JsonConvert.DeserializeObject<LanguageConfig>(textAsset.text);
            allLanguageFiles.Add(config);
        }

        // Without any Localization resources, the built-in English table is used and also stored
        // as JSON where the folder allows it.
        if (textAssets.Length == 0 || textAssets == null) {

            var defaultLanguage = new LanguageConfig {
                language = "Default",

                stringTable = new Dictionary<StringTableEnum, string>
                    {
                    { StringTableEnum.showrooms , "SHOWROOMS"},
                    { StringTableEnum.help_welcome , "Welcome! Try out our new Augmented Reality Mode!"},
                    { StringTableEnum.help_welcomeNoAr , "Place your furniture in your room with our Android or iOS app."},
                    { StringTableEnum.help_floorsearchTutorial , "Move the camera closer to the floor."},
                    { StringTableEnum.help_occlusionTutorial , "Find more surfaces by moving the camera close to them.\nMove your furniture on these surfaces.\nTables occlude you furniture."},
                    { StringTableEnum.help_welcomeTitle , "Welcome"},
                    { StringTableEnum.help_occlusionTitle , "Reality Mode"},
                    { StringTableEnum.help_defaultTitle , string.Empty},


                    { StringTableEnum.searchButton , "SEARCH"},
                    { StringTableEnum.shareButton , "SHARE"},
                    { StringTableEnum.backButton , "BACK"},
                    
                    // Account

                    { StringTableEnum.loginButton , "LOGIN"},
                    { StringTableEnum.loginText , "With a TelteDex Account you're able too see 3D models of your furniture project that were shared by your carpenter."},
                    { StringTableEnum.logoutButton , "LOGOUT"},
                    { StringTableEnum.emailPreviewText , "E-Mail"},
                    { StringTableEnum.pwPreviewText , "Password"},
                    { StringTableEnum.forgetPasswordButton , "Forgot password?"},
                    { StringTableEnum.registerButton , "Register"},
                    { StringTableEnum.accountBtn , "ACCOUNT"},
                    { StringTableEnum.myRoomsLabel , "Shared rooms"},
                    { StringTableEnum.registeredSinceLabel , "Registered since"},
                    { StringTableEnum.confirmPWButton , "Confirm Password"},
                    { StringTableEnum.userLoginError , "Wrong Email or Password"},
                    { StringTableEnum.userRegisterError , string.Empty},
                    { StringTableEnum.userRegisterPasswordDontMatchError , "Password does not match"},
                    { StringTableEnum.publicRoomsLabel , "Public Rooms"},
                    { StringTableEnum.firstNamePreviewText , "First Name" },
                    { StringTableEnum.lastNamePreviewText , "Last Name" },
                    { StringTableEnum.resetPasswordButton , "Reset password"},
                    { StringTableEnum.resetConfirmText , "We sent you an Email with further instructions to reset your password."},
                    { StringTableEnum.confirmEmailText , "We just sent you an Email. Please confirm your Account by clicking the link inside."},
                    { StringTableEnum.registerNewAccount , "I have no TelteDex account"},
                    }
            };

            // Enum keys are written as member names, matching what the loader expects when reading
            // files back.
            var jsonString = JsonConvert.SerializeObject(defaultLanguage);

            // The Localization folder may be missing or read-only (on Android the streaming assets
            // path lies inside the package); the built-in table is used all the same.
            try {
                StreamWriter writer = new StreamWriter(path + "/defaultLanguage.json");
                writer.Write(jsonString);
                writer.Close();
            } catch (Exception e) {
                Debug.Log("Could not write defaultLanguage.json: " + e.Message);
            }

            // Also added to the list, so allLanguageFiles holds the default table too.
            this.allLanguageFiles.Add(defaultLanguage);

            StringTable.currentDictionary = defaultLanguage.stringTable;

        } else {
            // Without a file named "Default", this is null, and GetString returns empty unless the
            // system language matches a file.
            StringTable.currentDictionary = this.allLanguageFiles.Find(x => x.language.Equals("Default"))?.stringTable;

            foreach (LanguageConfig langConfig in this.allLanguageFiles) {
                // Compares with the enum name, e.g. SystemLanguage.German gives "German". The
                // match is case-sensitive, and when several files match, the last one wins.
                if (Application.systemLanguage.ToString().Equals(langConfig.language)) {
                    StringTable.currentDictionary = langConfig.stringTable;
                }
            }
        }
    }

    static public string GetString(StringTableEnum name) {
        string value = string.Empty;
        if (StringTable.currentDictionary != null) {
            // On a miss, TryGetValue sets value to null, which the line below turns back into an
            // empty string.
            StringTable.currentDictionary.TryGetValue(name, out value);
        }
        return value ?? string.Empty;

    }
}


[Serializable]
class LanguageConfig {
    public string language;

    public Dictionary<StringTableEnum, string> stringTable;
}
