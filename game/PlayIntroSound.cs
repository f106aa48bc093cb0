/// <summary>
/// Plays the intro movie and its audio, loads saved settings and license data from PlayerPrefs, and
/// checks the stored email and key against locally generated passwords. For a matching key it also
/// checks a server reply. It then reads the published version files and may download an update.
/// Start runs InitializeGame as a coroutine, which writes its results into static fields shared
/// with GUIAbout and GUISettings and sets allchecks only at its very end. Update loads the "Game"
/// scene once the intro has finished and those checks are done, or forces the load after 15 seconds
/// unless a download is running, while OnGUI draws the movie, messageString, the new-version button
/// and the progress bar.
/// </summary>
[System.Serializable]
public class PlayIntroSound : UnityEngine.MonoBehaviour
{
    public UnityEngine.GUIStyle CustomText = null;
    [System.NonSerialized]
    static public string gameversion = "11.1.0.0";
    public string messageString = System.String.Empty;
    /// <summary>
    /// Holds the parsed server reply, or "Error" when a request failed; the later checks compare it
    /// with this computer's MAC address, the empty string and "Unassigned".
    /// </summary>
    public string theresult;
    [System.NonSerialized]
    public static string theemail;
    [System.NonSerialized]
    public static string thecode;
    public UnityEngine.MovieTexture MyVideoTexture = null;
    [System.NonSerialized]
    public static string publishedversion;
    [System.NonSerialized]
    public static string previousversion;
    [System.NonSerialized]
    public static string majorversion;
    [System.NonSerialized]
    public static string publishedmajorversion;
    /// <summary>
    /// Becomes true only after every license and version step of InitializeGame has finished;
    /// Update needs it before loading the scene when the intro ends.
    /// </summary>
    [System.NonSerialized]
    public static bool allchecks;
    /// <summary>
    /// True only while an update archive downloads; it blocks the 15-second forced scene load in
    /// Update and shows the progress bar in OnGUI.
    /// </summary>
    bool updating;
    /// <summary>
    /// Download progress from 0 to 1, used as the fraction of the progress bar's 200-unit width.
    /// </summary>
    float upgprogress;
    public UnityEngine.GUISkin skinrest = null;
    public virtual void Start()
    {
        // Both flags are cleared before the coroutine starts; allchecks is static and keeps its
        // value across scene loads, so a stale true would let Update leave before the checks run.
        this.updating = false;
        PlayIntroSound.allchecks = false;
        this.StartCoroutine(this.InitializeGame());
    }

    public virtual System.Collections.IEnumerator InitializeGame()
    {
        // The movie and its AudioSource are started together, and only if the movie is not already
        // playing; Update waits until both have stopped.
        if (!this.MyVideoTexture.isPlaying)
        {
            this.MyVideoTexture.Play();
            this.audio.Play();
        }
        PlayIntroSound.gameversion = "11.1.0.0";
        // The published values start equal to the local ones, so a failed version fetch later
        // leaves no difference, and neither the automatic update nor the new-version button is
        // triggered.
        PlayIntroSound.publishedversion = PlayIntroSound.gameversion;
        PlayIntroSound.majorversion = "33";
        PlayIntroSound.publishedmajorversion = PlayIntroSound.majorversion;
        GUIAbout.coincharged = false;
        PlayIntroSound.theemail = System.String.Empty;
        PlayIntroSound.thecode = System.String.Empty;
        // These defaults apply when no value was saved: full effects volume, half background
        // volume, level 2, and hint and relax mode off.
        GUISettings.volumeFX = UnityEngine.PlayerPrefs.GetFloat("VolumeFX", 1);
        GUISettings.volumeBG = UnityEngine.PlayerPrefs.GetFloat("VolumeBG", 0.5f);
        GUISettings.selectionLevel = UnityEngine.PlayerPrefs.GetInt("Level", 2);
        GUISettings.showHint = UnityEngine.PlayerPrefs.GetInt("ShowHint", 0) == 1;
        GUISettings.relaxMode = UnityEngine.PlayerPrefs.GetInt("RelaxMode", 0) == 1;
        PlayIntroSound.theemail = UnityEngine.PlayerPrefs.GetString("Email", System.String.Empty);
        PlayIntroSound.thecode = UnityEngine.PlayerPrefs.GetString("KeyCode", System.String.Empty);
        // The one-second pause lets the intro begin before any network request is made.
        yield return new UnityEngine.WaitForSeconds(1);
        // An email of six characters or fewer skips all license checks and leaves the game locked.
        if (UnityScript.Lang.Extensions.get_length(PlayIntroSound.theemail) > 6)
        {
            string password;
            // The stored key is tested against three password kinds in order, "Subscription", then
            // "PayPerPlay", then "Color"; the first kind that matches picks the server and the
            // reply format.
            password = GUIAbout.generatePassword(PlayIntroSound.theemail, "Subscription");
            if (password == PlayIntroSound.thecode)
            {
                UnityEngine.WWWForm form;
                form = new UnityEngine.WWWForm();
                form.AddField("id", "null");
                form.AddField("Key", PlayIntroSound.thecode);
                UnityEngine.WWW www;
                www = new UnityEngine.WWW(GUIAbout.thesaddress, form);
                string[] parts;
                string expiration = null;
                string status = null;
                // Yielding the WWW suspends the coroutine until the request completes.
                yield return www;
                if (!System.String.IsNullOrEmpty(www.error))
                {
                    this.theresult = "Error";
                }
                else
                {
                    this.theresult = www.text;
                    if (this.theresult != null && this.theresult != System.String.Empty)
                    {
                        // The reply is split into fields by removing "<br" and splitting on '>';
                        // for example "a<br>M<br>E<br>S" becomes "a>M>E>S", which splits to a, M,
                        // E, S, so index 1 is the machine address, index 2 the expiration and
                        // index 3 the status.
                        this.theresult = this.theresult.Replace("<br", System.String.Empty);
                        parts = this.theresult.Split(">"[0]);
                        this.theresult = parts[1];
                        expiration = parts[2];
                        status = parts[3];
                    }
                }
                // A second attempt is made two seconds later, and only when theresult is still
                // null after the first.
                if (this.theresult == null)
                {
                    www = new UnityEngine.WWW(GUIAbout.thesaddress, form);
                    yield return new UnityEngine.WaitForSeconds((float)2);
                    yield return www;
                    if (!System.String.IsNullOrEmpty(www.error))
                    {
                        this.theresult = "Error";
                    }
                    else
                    {
                        this.theresult = www.text;
                        if (this.theresult != null && this.theresult != System.String.Empty)
                        {
                            this.theresult = this.theresult.Replace("<br", System.String.Empty);
                            parts = this.theresult.Split(">"[0]);
                            this.theresult = parts[1];
                            expiration = parts[2];
                            status = parts[3];
                        }
                    }
                }
                // An empty reply means the key has no purchase record, and "Error" means the
                // request failed; each case only sets a message.
                if (this.theresult == System.String.Empty)
                {
                    this.messageString = "This license is not registered \nas a previous purchase.";
                }
                if (this.theresult == "Error")
                {
                    this.messageString = "Please connect your computer to the \nInternet to validate your subscription.";
                }
                string macAddress;
                macAddress = GUIAbout.getMacAddress();
                // The status is only considered when the address field equals this computer's MAC
                // address; "EXPIRED" shows the renewal message, and only an exact "VALID" unlocks
                // the game and stores the expiration text.
                if (this.theresult == macAddress && status == "EXPIRED")
                {
                    this.messageString = "This subscription has expired.\nPlease visit www.quabetix.example to renew it.";
                }
                if (this.theresult == macAddress && status == "VALID")
                {
                    GUIAbout.unlocked = true;
                    GUIAbout.expiration = expiration;
                }
                // Any other non-empty reply except "Unassigned" means the key is bound to a
                // different machine.
                if (this.theresult != null && this.theresult != "Error" && this.theresult != macAddress && this.theresult != System.String.Empty && this.theresult != "Unassigned")
                {
                    this.messageString = "There is another computer \nregistered with this license.";
                }
            }
            else
            {
                // Coins are zeroed first, so a key that fails the pay-per-play check leaves no
                // coins behind.
                GUIAbout.koins = 0;
                string passwordCheck;
                passwordCheck = GUIAbout.generatePassword(PlayIntroSound.theemail, "PayPerPlay");
                if (passwordCheck == PlayIntroSound.thecode)
                {
                    UnityEngine.WWWForm form;
                    form = new UnityEngine.WWWForm();
                    form.AddField("id", "null");
                    form.AddField("Key", PlayIntroSound.thecode);
                    UnityEngine.WWW www;
                    www = new UnityEngine.WWW(GUIAbout.thepaddress, form);
                    string[] coinParts;
                    int coins = 0;
                    yield return www;
                    if (!System.String.IsNullOrEmpty(www.error))
                    {
                        this.theresult = "Error";
                    }
                    else
                    {
                        this.theresult = www.text;
                        if (this.theresult != null && this.theresult != System.String.Empty)
                        {
                            this.theresult = this.theresult.Replace("<br", System.String.Empty);
                            // Pay-per-play replies use the same '>'-split format, with index 1 the
                            // machine address and index 2 the coin count.
                            coinParts = this.theresult.Split(">"[0]);
                            this.theresult = coinParts[1];
                            coins = UnityScript.Lang.UnityBuiltins.parseInt(coinParts[2]);
                        }
                    }
                    if (this.theresult == null)
                    {
                        www = new UnityEngine.WWW(GUIAbout.thepaddress, form);
                        yield return new UnityEngine.WaitForSeconds((float)2);
                        yield return www;
                        if (!System.String.IsNullOrEmpty(www.error))
                        {
                            this.theresult = "Error";
                        }
                        else
                        {
                            this.theresult = www.text;
                            if (this.theresult != null && this.theresult != System.String.Empty)
                            {
                                this.theresult = this.theresult.Replace("<br", System.String.Empty);
                                coinParts = this.theresult.Split(">"[0]);
                                this.theresult = coinParts[1];
                                coins = UnityScript.Lang.UnityBuiltins.parseInt(coinParts[2]);
                            }
                        }
                    }
                    if (this.theresult == System.String.Empty)
                    {
                        this.messageString = "This license is not registered \nas a previous purchase.";
                    }
                    if (this.theresult == "Error")
                    {
                        this.messageString = "Please connect your computer to the \nInternet to validate your game coins.";
                    }
                    string coinsMacAddress;
                    coinsMacAddress = GUIAbout.getMacAddress();
                    // Coins are granted only when the reply names this machine; a count below 1
                    // shows the purchase message and stores zero.
                    if (this.theresult == coinsMacAddress)
                    {
                        GUIAbout.koins = coins;
                        if (coins < 1)
                        {
                            this.messageString = "Your game coins are finished. Please visit \nwww.quabetix.example to purchase some more.";
                            GUIAbout.koins = 0;
                        }
                    }
                    if (this.theresult != null && this.theresult != "Error" && this.theresult != coinsMacAddress && this.theresult != System.String.Empty && this.theresult != "Unassigned")
                    {
                        this.messageString = "There is another computer \nregistered with this license.";
                    }
                }
                else
                {
                    // "Color" is the last kind tried; a mismatch here means the email and key fit
                    // none of the three kinds.
                    passwordCheck = GUIAbout.generatePassword(PlayIntroSound.theemail, "Color");
                    if (passwordCheck != PlayIntroSound.thecode)
                    {
                        GUIAbout.unlocked = false;
                        this.messageString = "Email or KeyCode is not correct.";
                    }
                    else
                    {
                        // On the OSX dashboard player, the matching key alone unlocks the game,
                        // with no server request.
                        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXDashboardPlayer)
                        {
                            GUIAbout.unlocked = true;
                        }
                        else
                        {
                            UnityEngine.WWWForm colorForm;
                            colorForm = new UnityEngine.WWWForm();
                            colorForm.AddField("id", "null");
                            // This request adds a "Game" field, and its reply is compared whole,
                            // with no '>' splitting.
                            colorForm.AddField("Game", "Color Sudoku");
                            colorForm.AddField("Key", PlayIntroSound.thecode);
                            UnityEngine.WWW www;
                            www = new UnityEngine.WWW(GUIAbout.themaddress, colorForm);
                            yield return www;
                            if (!System.String.IsNullOrEmpty(www.error))
                            {
                                this.theresult = "Error";
                            }
                            else
                            {
                                this.theresult = www.text;
                            }
                            if (this.theresult == null)
                            {
                                www = new UnityEngine.WWW(GUIAbout.themaddress, colorForm);
                                yield return new UnityEngine.WaitForSeconds((float)2);
                                yield return www;
                                if (!System.String.IsNullOrEmpty(www.error))
                                {
                                    this.theresult = "Error";
                                }
                                else
                                {
                                    this.theresult = www.text;
                                }
                            }
                            // An empty reply locks the game and shows the not-registered message.
                            if (this.theresult == System.String.Empty)
                            {
                                this.messageString = "This license is not registered \nas a previous purchase.";
                                GUIAbout.unlocked = false;
                            }
                            if (this.theresult == "Error")
                            {
                                GUIAbout.unlocked = true;
                            }
                            string colorMacAddress;
                            colorMacAddress = GUIAbout.getMacAddress();
                            if (this.theresult == colorMacAddress)
                            {
                                GUIAbout.unlocked = true;
                            }
                            // A reply naming another machine locks the game again, even though the
                            // key matched locally.
                            if (this.theresult != null && this.theresult != "Error" && this.theresult != colorMacAddress && this.theresult != System.String.Empty && this.theresult != "Unassigned")
                            {
                                this.messageString = "There is another computer \nregistered with this license.";
                                GUIAbout.unlocked = false;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Short or missing email: the game stays locked, and the flow goes straight to the
            // version checks.
            GUIAbout.unlocked = false;
        }
        // The version files are fetched whatever the license outcome; a failed fetch keeps the
        // default set earlier.
        UnityEngine.WWW versionRequest = new UnityEngine.WWW("http://www.quabetix.example/ColorSudoku/downloads/version.txt");
        yield return versionRequest;
        if (System.String.IsNullOrEmpty(versionRequest.error))
        {
            PlayIntroSound.publishedversion = versionRequest.text;
        }
        // The two version values work together: a different major version shows the download
        // button in OnGUI, while the same major version with a different version text triggers the
        // automatic download below.
        versionRequest = new UnityEngine.WWW("http://www.quabetix.example/ColorSudoku/downloads/mayorversion.txt");
        yield return versionRequest;
        if (System.String.IsNullOrEmpty(versionRequest.error))
        {
            PlayIntroSound.publishedmajorversion = versionRequest.text;
        }
        // previousversion is fetched only on the OSX player, and nothing in this class reads it
        // afterwards.
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
        {
            versionRequest = new UnityEngine.WWW("http://www.quabetix.example/ColorSudoku/downloads/preversion.txt");
            yield return versionRequest;
            if (System.String.IsNullOrEmpty(versionRequest.error))
            {
                PlayIntroSound.previousversion = versionRequest.text;
            }
        }
        // The published text is compared whole with gameversion, so any difference in the file
        // content counts as a new version.
        if (PlayIntroSound.publishedversion != PlayIntroSound.gameversion && PlayIntroSound.publishedmajorversion == PlayIntroSound.majorversion && UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
        {
            this.updating = true;
            this.upgprogress = 0;
            UnityEngine.WWW updateDownload = new UnityEngine.WWW("http://www.quabetix.example/ColorSudoku/downloads/Data.zip");
            // Every 0.1 seconds the loop copies the download progress into upgprogress, so OnGUI
            // can redraw the bar while the coroutine waits.
            while (!updateDownload.isDone)
            {
                this.upgprogress = updateDownload.progress;
                yield return new UnityEngine.WaitForSeconds(0.1f);
            }
            if (System.String.IsNullOrEmpty(updateDownload.error))
            {
                // The archive is written to a path relative to the working directory, and
                // messageString tells the player the change applies on the next run.
                System.IO.File.WriteAllBytes("ColorSudoku.app/Contents/Data.zip", updateDownload.bytes);
                this.messageString = "Update Installed. Changes will not take \nplace until you next run the Game.";
            }
            else
            {
                UnityEngine.MonoBehaviour.print("Error");
            }
            // updating is cleared before the two-second pause, so Update's 15-second rule can load
            // the scene during that pause.
            this.updating = false;
            yield return new UnityEngine.WaitForSeconds(2);
        }
        if (PlayIntroSound.publishedversion != PlayIntroSound.gameversion && PlayIntroSound.publishedmajorversion == PlayIntroSound.majorversion && UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
        {
            this.updating = true;
            this.upgprogress = 0;
            UnityEngine.WWW updateDownload = new UnityEngine.WWW("http://www.quabetix.example/ColorSudoku/downloads/WData.zip");
            while (!updateDownload.isDone)
            {
                this.upgprogress = updateDownload.progress;
                yield return new UnityEngine.WaitForSeconds(0.1f);
            }
            if (System.String.IsNullOrEmpty(updateDownload.error))
            {
                // dataPath ends in "/ColorSudoku_Data", 17 characters.
                string dataPath = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.Length - 17);
                // After the trim, forward slashes become backslashes; for example "C:/Games" turns
                // into "C:\Games", and the data folder and Data.zip are then appended to it.
                dataPath = dataPath.Replace("/", "\\");
                string zipPath = dataPath + "\\ColorSudoku_Data\\Data.zip";
                System.IO.File.WriteAllBytes(zipPath, updateDownload.bytes);
                this.messageString = "Update Installed. Changes will not take \nplace until you next run the Game.";
            }
            else
            {
                UnityEngine.MonoBehaviour.print("Error");
            }
            this.updating = false;
            yield return new UnityEngine.WaitForSeconds(2);
        }
        // Every branch above ends here, so allchecks is set once the license and version steps are
        // done, whether or not they succeeded.
        PlayIntroSound.allchecks = true;
        yield break;
    }

    /// <summary>
    /// Overwrites the static email that InitializeGame and Update read; a value set after
    /// InitializeGame has read it does not change the license result.
    /// </summary>
    public virtual void _EmailCallback(string pref_string)
    {
        PlayIntroSound.theemail = pref_string;
    }

    public virtual void _KeyCodeCallback(string pref_string)
    {
        PlayIntroSound.thecode = pref_string;
    }

    public virtual void Update()
    {
        // This is the normal exit: the movie and audio have both ended and every check has
        // finished.
        if (!this.MyVideoTexture.isPlaying && !this.audio.isPlaying && PlayIntroSound.allchecks)
        {
            UnityEngine.Application.LoadLevel("Game");
        }
        // Time.time counts seconds since the application started, so after 15 seconds the scene
        // loads even if the checks are unfinished; unlocked is then recomputed from the local
        // "Color" password alone.
        if (UnityEngine.Time.time > 15 && !this.updating)
        {
            GUIAbout.unlocked = false;
            string val4;
            val4 = GUIAbout.generatePassword(PlayIntroSound.theemail, "Color");
            if (val4 == PlayIntroSound.thecode)
            {
                GUIAbout.unlocked = true;
            }
            UnityEngine.Application.LoadLevel("Game");
        }
    }

    public virtual void OnGUI()
    {
        // The GUI is scaled uniformly by Screen.width / widthLimit, so the layout works in a
        // virtual space widthLimit units wide; for example, a widthLimit of 1024 on a
        // 2048-pixel-wide screen scales by 2, and the 0-degree rotation has no effect.
        UnityEngine.GUI.matrix = UnityEngine.Matrix4x4.TRS(UnityEngine.Vector3.zero, UnityEngine.Quaternion.AngleAxis(0, new UnityEngine.Vector3(0, 1, 0)), new UnityEngine.Vector3(1f * UnityEngine.Screen.width / GUISettings.widthLimit, 1f * UnityEngine.Screen.width / GUISettings.widthLimit, 1));
        int sizex = GUISettings.widthLimit;
        // The virtual height keeps the screen's aspect ratio; with a widthLimit of 1024 on a
        // 1920x1080 screen, integer math gives 1024*1080/1920 = 576.
        int sizey = GUISettings.widthLimit * UnityEngine.Screen.height / UnityEngine.Screen.width;
        // The 600x400 box is centered in virtual space; with a 1024x576 space it starts at 212,
        // 88.
        UnityEngine.GUI.Box(new UnityEngine.Rect(sizex / 2 - 300, sizey / 2 - 200, 600, 400), this.MyVideoTexture);
        UnityEngine.GUI.skin = this.skinrest;
        UnityEngine.GUI.skin.label.alignment = UnityEngine.TextAnchor.UpperCenter;
        UnityEngine.GUI.Label(new UnityEngine.Rect(sizex / 2 - 200, sizey - 180, 400, 50), this.messageString);
        // The && short-circuits, so the button is neither drawn nor clickable unless the published
        // major version differs from the local one.
        if (PlayIntroSound.publishedmajorversion != PlayIntroSound.majorversion && UnityEngine.GUI.Button(new UnityEngine.Rect(sizex / 2 - 120, sizey - 80, 240, 60), "Download New Version"))
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
            {
                UnityEngine.Application.OpenURL("http://www.quabetix.example/ColorSudoku/downloads/MacOSX/ColorSudoku.zip");
            }
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
            {
                UnityEngine.Application.OpenURL("http://www.quabetix.example/ColorSudoku/downloads/Windows/ColorSudoku.zip");
            }
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.LinuxPlayer)
            {
                // On Linux the link is passed to xdg-open through Shell.shell instead of
                // Application.OpenURL.
                Shell.shell("xdg-open", "http://www.quabetix.example/ColorSudoku/downloads/Linux/ColorSudoku.zip");
            }
        }
        if (this.updating)
        {
            UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 50, UnityEngine.Camera.main.pixelRect.height - 70, 200, 20), "Updating the Game...");
            UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 100 - 5, UnityEngine.Camera.main.pixelRect.height - 25 - 25, 210, 20), System.String.Empty);
            // The bar is kept at least 5 percent full, so it is visible as soon as the download
            // starts: 200 * 0.05 = 10 units.
            if (!(this.upgprogress >= 0.05f))
            {
                this.upgprogress = 0.05f;
            }
            UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 100, UnityEngine.Camera.main.pixelRect.height - 20 - 25, 200 * this.upgprogress, 10), System.String.Empty);
        }
        // The alignment is reset because GUI.skin.label belongs to the shared skin asset, and any
        // GUI code drawn afterwards would otherwise inherit UpperCenter.
        UnityEngine.GUI.skin.label.alignment = UnityEngine.TextAnchor.UpperLeft;
    }
}
