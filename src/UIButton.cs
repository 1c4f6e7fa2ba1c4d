/*
 * Sets up a localized button caption and its sound. Awake makes sure an AudioVolumeCustomizator
 * component is present. Start finds the child named "text" and, when Init supplies a prefab
 * button, copies its pressed sound, font and material, adding a non-looping AudioSource if none
 * exists. It then fixes the caption width and writes the localized text for Key.
 */
using UnityEngine;

	public class UIButton : MonoBehaviour
    {
		public string Key;
        public tk2dFontData font;
        GameObject textChild;
        float _textWidth;
        public float DefaultTextWidthIfError = 120;

        void Awake()
        {
                // Added when missing, so every button ends up with one.
                var comp = base.gameObject.GetComponent<AudioVolumeCustomizator>();
            if (comp == null)
            {                
                comp = base.gameObject.AddComponent<AudioVolumeCustomizator>();
            }
        }

        void Start()
        {
			// Finds only a direct child named "text"; without one, the caption steps are skipped.
			Transform childText = transform.FindChild("text");
			if (childText != null)
                textChild = childText.gameObject;

            if (textChild != null)
            {
                tk2dTextMesh textMesh = textChild.GetComponent<tk2dTextMesh>();
				if (Init.GetPrefabButton() != null)
				{

					tk2dButton tk2dButton = GetComponent<tk2dButton>();
					if (tk2dButton != null)
						tk2dButton.buttonPressedSound = Init.GetPrefabButtonAudioSource().clip;
					AudioSource audioSource =		base.gameObject.GetComponent<AudioSource>();

					// An AudioSource that already exists keeps its own settings.
					if (audioSource == null)
					{
	                    audioSource =   base.gameObject.AddComponent<AudioSource>();
						audioSource.playOnAwake = false;
						audioSource.loop = false;
					}

					textMesh.font = Init.GetPrefabButtonTextMesh().font;
					textMesh.renderer.material = Init.GetPrefabButtonTextMesh().renderer.material;
				}
            }
            // The caption width follows the collider; with no collider it is DefaultTextWidthIfError.
            _textWidth = transform.collider != null ? transform.collider.bounds.size.x : DefaultTextWidthIfError;
            UpdateButtonText();
        }

        public void UpdateButtonText()
        {
            // textChild is set in Start, so calls made earlier do nothing.
            if (textChild == null) return;
            tk2dTextMesh textMesh = textChild.GetComponent<tk2dTextMesh>();
            // Can be called again later to rewrite the caption from Key.
            textMesh.text = LocalizationManager.GetInstance().Get(Key);
            // A collider of zero width also falls back to DefaultTextWidthIfError.
            if (_textWidth == 0) _textWidth = DefaultTextWidthIfError;
            textMesh.SetWith(_textWidth);
        }
    }
