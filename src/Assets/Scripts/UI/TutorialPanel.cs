using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Shows tutorial text. When click-to-continue is on, a prompt fades in after a delay.
/// </summary>
public class TutorialPanel : UIControl {

	public UIImage m_bgImage;							// Bg image, needed to proper positioning
	public UILabel m_tutorialTextLabel;					// Label that holds the tutorial info
	public UILabel m_clickToContinueLabel;				// Label to let the player know they can dismiss the panel
	public Vector2 m_maxSize;							// Largest the panel can be, so we can populate it with max-sized text

	public float m_clickToContinueDelayTime = 1.0f;		// How long after the text is spawned before we enable the "click to continue" indicator?	
	public float m_clickToContinueFadeInTime = 1.0f;	// Fade from zero-alpha to full-alpha over this much time
	
	
	/// <summary>
	/// Captured in Awake from the label's color as set in the editor.
	/// </summary>
	private Color m_baseColor;							// Assumes 100% alpha
	private Color m_noAlphaColor;						// No alpha at all, 0%

	private bool m_clickToContinueEnabled;				// Should we bother with the click-to-continue thing at all?
	private bool m_doneFadingIn = true;					// Don't bother doing any fade-in stuff unless we're using click-to-continue at all
	public bool m_clickToContinueReady { get; private set; }			// Is the tutorial ready for the player to dismiss it yet?
	private float m_displayTime;						// For delaying click-to-continue display
	
	/// <summary>
	/// Set by Click; cleared each time new text is shown.
	/// </summary>
	public bool m_hasBeenClicked { get; private set; }					// Done externally; we set to false when the tutorial shows
	
	
	
	protected override void Awake() {
		base.Awake();
		
		m_clickToContinueReady = false;
		
		m_baseColor = m_clickToContinueLabel.GetColor();

		m_noAlphaColor = m_clickToContinueLabel.GetColor();
		m_noAlphaColor.a = 0.0f;

		m_hasBeenClicked = false;		
	}	
	

	
	public void ResetSize() {
		SetSizeRaw(m_maxSize);
	}
	

	// Clamp the size to our max
	public override void SetSizeRaw(Vector2 size) {
		// Each axis is clamped on its own, so one can shrink while the other keeps its size.
		size.x = Mathf.Min(size.x, m_maxSize.x);
		size.y = Mathf.Min(size.y, m_maxSize.y);

		base.SetSizeRaw(size);
	}
	
	
	// Fade in the text, if enabled
	public void FrameUpdate() {
		// Needs calling every frame by its owner. It uses unscaled time, so it still runs while
		// Time.timeScale is 0.
		if(!m_visible) return;

		if(!m_clickToContinueEnabled) return;
		if(m_doneFadingIn) return;
		
		float timeSinceDisplay = Time.unscaledTime - m_displayTime;
		if(timeSinceDisplay < m_clickToContinueDelayTime) return;		

		// Becomes ready as soon as the delay passes, even though the prompt is still fading in.
		m_clickToContinueReady = true;
		
		// Example: with a delay of 1 s and a fade of 1 s, 1.5 s after display this is 0.5, giving
		// half alpha.
		float completeness = (timeSinceDisplay - m_clickToContinueDelayTime)/m_clickToContinueFadeInTime;
		
		if(completeness >= 1.0f) {
			m_clickToContinueLabel.SetColor(m_baseColor);
			m_doneFadingIn = true;
		} else {
			m_clickToContinueLabel.SetColor(Color.Lerp(m_noAlphaColor, m_baseColor, completeness));			
		}
	}
	
	
	// Set the tutorial text, with option for click-to-continue
	public void SetTutorialText(string gamestringLink, bool clickToContinue = true) {
		SetTutorialTextRaw(GameStrings.String(gamestringLink), clickToContinue);
	}
	public void SetTutorialTextRaw(string rawString, bool clickToContinue = true) {
		m_tutorialTextLabel.SetText(rawString);
		
		m_clickToContinueLabel.SetColor(m_noAlphaColor);
		m_hasBeenClicked = false;
		m_clickToContinueReady = false;
		
		// With clickToContinue false, the prompt stays transparent and m_clickToContinueReady
		// stays false.
		m_clickToContinueEnabled = clickToContinue;
		
		// Start delay timer
		if(clickToContinue) {
			m_doneFadingIn = false;
			m_displayTime = Time.unscaledTime;
		}
	}

	
	public void Click() {
		m_hasBeenClicked = true;
	}

}
