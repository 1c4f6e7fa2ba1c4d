/*
 * Plays a comic as a timed slideshow. Start collects the sprites whose names begin with the comic
 * number, sorts them, loads one localized text per page, and shows the first page at once. Update
 * moves to the next page each time the delay passes. Skip, or running out of pages, disables the
 * component and starts a coroutine that marks the comic watched in the profile, shows trophies for
 * a second when ShowAuthors is set, and then loads NextSceneName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComicsManager : MonoBehaviour {

    public int ComicsNumber = 1; // see sprites
    public float ComicsPageDelay = 3.0f;
    public bool ShowAuthors = false;
    public int ComicsPages = 0;
    public string NextSceneName;
    public int ComicsCharsPerLine = 65;


    private readonly List<string> _spriteNames = new List<string>( 10 );
    private Preloader _preloader;

    private float _timer = 0.0f;
    private int _pageIdx = 0;

    private GameObject _page;
    private tk2dTextMesh _textMesh;
    private tk2dSprite _comicsSprite;

    private string[] _textPerScreen;


    private void Awake() {
        Managers.Init();
    }

    private void Start() {
        _preloader = Preloader.GetInstance();
        BriefingManager.GetInstance().MakeBriefingsActive( false );
        PauseManager.GetInstance().MakePauseManagerActive( false );

        _page = gameObject.transform.FindChild("page").gameObject;
        _comicsSprite = _page.GetComponent<tk2dSprite>();
        _textMesh = _page.transform.FindChild("text").GetComponent<tk2dTextMesh>();

        for( int i = 0; i < _comicsSprite.collection.Count; i++ ) {
            string name = _comicsSprite.collection.spriteDefinitions[i].name;
            // This is a prefix match on the number's text, so with ComicsNumber 1 any name
            // starting with the digit 1 is kept, including names starting with 10 or 11.
            if( !string.IsNullOrEmpty( name ) && name.StartsWith( ComicsNumber.ToString() ) ) {
                _spriteNames.Add( name );
            }
        }
        _spriteNames.Sort();

        // Next indexes this array with the same _pageIdx as _spriteNames, so ComicsPages must be
        // at least the number of matched sprites. The key for screen.1 fills index 0.
        _textPerScreen = new string[ComicsPages];
        for( int i = 1; i <= ComicsPages; i++ ) {
            string key = "game.comics." + ComicsNumber + ".screen." + i;
            _textPerScreen[i - 1] = LocalizationManager.GetInstance().Get( key, ComicsCharsPerLine );
        }

        Next();
    }

    private void Update() {
        _timer += Time.deltaTime;
        if( _timer > ComicsPageDelay ) {
            Next();
        }
    }

    public void Skip() {
        NextScene();
    }

    /// <summary>
    /// After the last page NextScene is started, once: it stops the page timer.
    /// </summary>
    public void Next() {
        if ( _pageIdx >= _spriteNames.Count ) {
            NextScene();
            _timer = 0;
            return;
        }

        _comicsSprite.spriteId = _comicsSprite.GetSpriteIdByName( _spriteNames[_pageIdx] );
        _textMesh.text = _textPerScreen[_pageIdx];
        _textMesh.Commit();
        _pageIdx++;
        _timer = 0;
    }
    private void NextScene() {
        // Disabling stops Update from calling Next again. The coroutine started next still runs,
        // because Unity keeps coroutines going on a disabled behaviour.
        enabled = false;
        StartCoroutine( _NextScene() );
    }
    private IEnumerator _NextScene() {
        ProfileSystem.GetInstance().GetCurrentProfile().IsComicsWatched = true;
        ProfileSystem.GetInstance().Save();
        if( ShowAuthors ) {
            _preloader.ShowThrophies();
            yield return new WaitForSeconds( 1.0f );
        }
        _preloader.LoadLevel( NextSceneName );
    }
}
