/*
 * Shows a startup sequence of logo images read from a configured folder, then hands over to the
 * Preloader for the next scene. LoadLogos builds one hidden textured quad per matching file,
 * queues them and shows the first. Update counts time and, after Delay seconds or a key press when
 * skipping is allowed, starts NextLogo. NextLogo swaps in the next queued logo and re-enables
 * Update after a second, or, with the queue empty, asks the Preloader for the next scene.
 * _isLogoNextFinish stays false during each swap, so only one NextLogo runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LogoManager : MonoBehaviour
{
    private static LogoManager _instance;
    private readonly Queue _logos = new Queue();

    private  Preloader _preloader;

    public bool Skippable;

    private float _timer;

    private GameObject _currentLogo;

    private bool _isLogoLoaded;

    private bool _isLogoNextFinish;

    public float Delay = 3f;

    void Awake()
    {
        // The multiple-execution check, screen resolution and cursor choice are all skipped in the
        // editor.
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            Util.CheckToPreventMultipleExecutionOfTheGame();
        }

        _instance = this;

        // The cursor setting is read from the current or default profile before Managers.Init and
        // applied further down.
        var isCursor = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().IsGameCursor;

        Managers.Init();

        Managers.GetInstance().SetActiveAudioManager(false);
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            Util.SetScreenResolution();

            Util.SelectCursor(isCursor);
        }


    }

    void Start()
    {
        // GetInstance creates the Preloader from its prefab the first time it is asked.
        _preloader = Preloader.GetInstance();

        // LoadLogos reads this again and also sets Delay; the value read here stands only if
        // LoadLogos throws before its own read.
        Skippable = ConfigManager.GetInstance().GetBool("game.logo.skippable");

        // True even when the folder holds no matching files or cannot be read; then the first
        // timeout goes straight to the next scene.
        _isLogoLoaded = LoadLogos();
        _isLogoNextFinish = true;
    }


    void Update()
    {
        // Nothing runs until logos are loaded and no swap is under way.
        if (!_isLogoLoaded || !_isLogoNextFinish)
        {
            return;
        }
        _timer += Time.deltaTime;

        // Any key skips the logo when the logos are skippable.
        if (_timer > Delay || (Skippable && Input.anyKeyDown))
        {
            // Cleared here and set again by NextLogo, so the timer and key checks pause during a
            // swap.
            _isLogoNextFinish = false;
            StartCoroutine(NextLogo());
            _timer = 0;
        }
    }

    public IEnumerator NextLogo()
    {
        // With logos left, destroys the one shown and activates the next; the one-second wait
        // blocks new skips and the timer during the change.
        if (_logos.Count > 0)
        {
            _currentLogo.SetActiveRecursively(false);
            DestroyObject(_currentLogo);
            _currentLogo = (GameObject)_logos.Dequeue();
            _currentLogo.SetActiveRecursively(true);
            yield return new WaitForSeconds(1);
            _isLogoNextFinish = true;
        }
        else
        {

            // With the queue empty, _isLogoNextFinish is never set again, so Update stops while
            // the Preloader loads the scene after this one.
            _preloader.NextScene();
            yield return new WaitForSeconds(1);
            // The last logo is destroyed a second after the load request.
            DestroyObject(_currentLogo);

        }
    }

    // End current scene, load next

    void NextScene()
    {
        _preloader.NextScene();
    }

    private bool LoadLogos()
    {
        try
        {
            // The folder path is taken relative to the parent of Application.dataPath.
            string logosFolder = Application.dataPath + "/../" + ConfigManager.GetInstance().GetString("game.logo.folder");
            
            var logoFileMask = ConfigManager.GetInstance().GetString("game.logo.file.mask");
            Logger.Log("LogoFolder=" + logosFolder);
            // Logos appear in the order Directory.GetFiles returns, and FilterFiles keeps that
            // order.
            var filePaths = FilterFiles(Directory.GetFiles(logosFolder), logoFileMask);

            Delay = ConfigManager.GetInstance().GetFloatGameParam("game.logo.delay");
            Skippable = ConfigManager.GetInstance().GetBool("game.logo.skippable");

            int i = 0;
            foreach (var filePath in filePaths)
            {
                Logger.Log("logo file=" + filePath);

                GameObject go = new GameObject("logo" + i++);
                var meshRenderer = go.AddComponent<MeshRenderer>();
                meshRenderer.material.shader = Shader.Find("tk2d/BlendVertexColor");
                var meshFilter = go.AddComponent<MeshFilter>();
                meshFilter.mesh = GetMesh();
                // Each logo is a 1280 by 800 quad from GetMesh, with the image file loaded into
                // its texture.
                go.renderer.material.mainTexture = new Texture2D(1280, 800, TextureFormat.DXT1, false);
                var wwww = new WWW("file://" + filePath);
                // Spins until the local file is read, so loading holds up the frame.
                while (!wwww.isDone) { }
                wwww.LoadImageIntoTexture((Texture2D)go.renderer.material.mainTexture);
                wwww.Dispose();
                // Kept inactive until it is dequeued.
                go.gameObject.SetActiveRecursively(false);

                var boxColider = go.AddComponent<BoxCollider>();
                // The collider matches the quad's 1280 by 800 size.
                boxColider.size = new Vector3(1280, 800);
                go.AddComponent<Logo>();
                _logos.Enqueue(go);

            }

            // The first logo is shown at once; the rest wait in the queue.
            if (_logos.Count > 0)
            {
                _currentLogo = (GameObject)_logos.Dequeue();
                _currentLogo.SetActiveRecursively(true);
            }

            return true;
        }
        catch (System.Exception e)
        {
            Logger.Log(e.StackTrace);
        }

        // A folder or config that cannot be read leaves no logos, so, as with an empty folder, the
        // first timeout goes straight to the next scene.
        return true;
    }

    /// <summary>
    /// Matches only the file name part against a mask with '*' and '?', walking both from the end;
    /// a name matches when it reaches its path separator with the mask used up, or with only a
    /// leading '*' left.
    /// </summary>
    private string[] FilterFiles(string[] names, string mask)
    {
        // Example with mask a*.png and name x/ab.png: g, n, p and . match from the end; at b the
        // mask is on '*' and the preceding a differs, so the index steps back up and '*' takes b;
        // at a the literal before '*' matches, leaving the index at 0; at / the index goes to -1,
        // so the name is kept.
        List<string> retval = new List<string>(names.Length);

        int firstNameLength;
        int maskLength = mask.Length;
        int maskInd;
        bool lastMaskSymbFlag;

        foreach (string testName in names)
        {
            firstNameLength = testName.Length;
            maskInd = maskLength;
            lastMaskSymbFlag = false;

            for (int i = firstNameLength - 1; i >= 0; i--)
            {
                --maskInd;

                if (testName[i] == '\\' || testName[i] == '/')
                {
                    lastMaskSymbFlag = maskInd < 0 || (maskInd == 0 && mask[0] == '*');
                    break;
                }
                else if (maskInd < 0)
                {
                    // A name part longer than the mask, with no '*' left to absorb it, does not
                    // match.
                    break;
                }
                else if (mask[maskInd] == '*')
                {
                    // Skips back over any run of '*' and '?' before this '*', so the run acts as
                    // one wildcard.
                    for (; maskInd > 0 && (mask[maskInd - 1] == '*' || mask[maskInd - 1] == '?'); --maskInd) ;

                    if (maskInd > 0)
                    {
                        // The wildcard takes the character unless it is the literal before the
                        // wildcard, which then ends it.
                        if (mask[maskInd - 1] != testName[i])
                        {
                            ++maskInd;
                        }
                        else
                        {
                            --maskInd;
                        }
                    }
                    else
                    {
                        // A '*' at the mask's start matches whatever remains, so the rest of the
                        // name is not checked; with mask *.png a name matches as soon as .png has
                        // matched.
                        lastMaskSymbFlag = true;

                        break;
                    }
                }
                else if (mask[maskInd] == '?')
                {
                    // '?' takes any one character.
                    continue;
                }
                else if (mask[maskInd] != testName[i])
                {
                    // Characters compare case-sensitively; a mismatch leaves the name out.
                    break;
                }
            }

            if (lastMaskSymbFlag)
            {
                retval.Add(testName);
            }
        }

        return retval.ToArray();
    }


    /// <summary>
    /// Returns a new quad centered on the origin, 1280 by 800 units at z 0.01, with UVs mapping the
    /// whole texture over it; each call makes a separate Mesh.
    /// </summary>
    public static Mesh GetMesh()
    {

        // 1280/2 is integer division before conversion, giving exactly 640; 800/2 gives 400.
        const float w = 1280/2;
        const float h = 800/2;

        const float z = 0.01f;
        Vector3[] verticles = new Vector3[]
            {
                new Vector3(-w, -h, z),
                new Vector3(w, -h, z),
                new Vector3(w, h, z),
                new Vector3(-w, h, z)
            };
        Vector2[] uv = new Vector2[]
            {
                new Vector2(0, 0),
                new Vector2(1f, 0),
                new Vector2(1f, 1f),
                new Vector2(0, 1f)
            };
        // The two triangles share the diagonal from vertex 1 to vertex 3.
        int[] triangles = {
                              1, 0, 3, 
                              3, 2, 1
                          };
        return new Mesh { vertices = verticles, uv = uv, triangles = triangles };
    }

    /// <summary>
    /// Returns the object whose Awake ran last, or null before any Awake.
    /// </summary>
    public static LogoManager GetInstance()
    {
        return _instance;
    }
}
