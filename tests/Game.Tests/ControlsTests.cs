/*
 * Tests of UI controls as the game's panels use them. The tests cover input capture, tooltips,
 * panel toggling, canvas scaling, dropdowns, sliders, edit boxes, radio buttons, the spawn point
 * list and the game string table. Each test boots through Boot.Game or Boot.Level, takes controls
 * from UISystem or the splash panel, and checks state that the controls keep themselves.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Controls, value controls, lists and game strings, as the game's panels hold them.
public class ControlsTests
{
	[Fact]
	public void ControlsTakeTheInputShowTooltipsAndScaleWithTheCanvas()
	{
		Boot.Level("Level01");
		UISystem ui = UISystem.Get();
		ReadyDefendButton ready = ui.m_readyDefendButton;

		// Mouse down makes the control the current input holder and mouse up releases it. Hiding a
		// control that holds input must also release it.
		ready.MouseDown();
		Assert.Same(ready, ui.m_currentInputControl);
		ready.MouseUp();
		Assert.True(ui.m_currentInputControl == null);
		ready.MouseDown();
		ready.SetVisible(false);
		Assert.True(ui.m_currentInputControl == null);

		SpeedToggleButton speed = UnityEngine.Object.FindObjectOfType<SpeedToggleButton>();
		// Hovering shows the shared tooltip label with the control's text, and leaving hides it.
		speed.MouseEnter();
		Assert.True(ui.m_tooltipLabel.GetVisibleInHierarchy());
		Assert.Equal("Normal speed", ui.m_tooltipLabel.GetText());
		speed.MouseExit();
		Assert.False(ui.m_tooltipLabel.m_visible);

		// ToggleVisible flips the panel each call, so two calls leave it hidden again.
		ui.m_creditsPanel.ToggleVisible();
		Assert.True(ui.m_creditsPanel.GetVisibleInHierarchy());
		ui.m_creditsPanel.ToggleVisible();
		Assert.False(ui.m_creditsPanel.GetVisibleInHierarchy());

		// 800x600 reference on a 1920x1080 screen, matching width: y is scaled by 0.75
		speed.SetAnchoredPosition(new Vector2(100f, 100f));
		// The screen is 1920/800 = 2.4 times the reference in width but 1080/600 = 1.8 in height.
		// 1.8 / 2.4 = 0.75, so y goes from 100 to 75 while x stays at 100.
		Assert.Equal(new Vector2(100f, 75f), speed.m_rectTransform.anchoredPosition);
		speed.SetSize(new Vector2(100f, 100f));
		// Size, unlike position, is scaled on both axes, 100 to 75 each.
		Assert.Equal(new Vector2(75f, 75f), speed.GetSize());
		// a blend of both scales each axis by the whole factor, as the size is
		ui.m_canvasScaler.matchWidthOrHeight = 0.5f;
		speed.SetAnchoredPosition(new Vector2(100f, 100f));
		Assert.Equal(new Vector2(75f, 75f), speed.m_rectTransform.anchoredPosition);
	}

	[Fact]
	public void ValueControlsKeepWhatIsSetAndShowIt()
	{
		Boot.Game();
		SplashScreenPanel splash = SplashScreenPanel.Get();
		Assert.Equal("Play", splash.m_playButton.GetText());

		// Type returns the command's output, which must end with the Click sound being played.
		Assert.EndsWith("played Click", Boot.Type("UIButton[playButton].MouseDown"));

		splash.SettingsButtonClicked();
		SettingsPanel settings = UISystem.Get().m_settingsPanel;
		UIDropdown resolutions = settings.m_resolutionsDropdown;
		// Index 0 is 1280x720 and 1600x900 is index 2. Selecting by text must also update the
		// underlying dropdown's caption.
		resolutions.SelectItem(0);
		Assert.Equal("1280x720", resolutions.CurrentSelectionText());
		resolutions.SelectItem("1600x900");
		Assert.Equal(2, resolutions.CurrentSelectionIndex());
		Assert.Equal("1600x900", resolutions.m_dropdown.captionText.text);

		UISlider volume = settings.m_fxVolumeSlider;
		// Setting a value above the maximum clamps it, so 12.5 reads back as 10.
		volume.SetMaxValue(10);
		volume.SetCurrentValue(12.5f);
		Assert.Equal(10, volume.GetCurrentValue());

		UIEditBox nightEdit = UISystem.Get().m_waveEditorPanel.m_nightEdit;
		// An int given to SetText is shown as its decimal text.
		nightEdit.SetText(3);
		Assert.Equal("3", nightEdit.GetText());

		// The radio is made in code, and after a frame it must show as checked. One toggle must
		// clear both the value and the checked image.
		UIRadioButton radio = Scenes.Control<UIRadioButton>("Radio", settings);
		Boot.Run(0.1f);
		Assert.True(radio.m_checkedImage.m_visible);
		radio.ToggleChecked();
		Assert.False(radio.GetChecked());
		Assert.False(radio.m_checkedImage.GetVisibleInHierarchy());
	}

	[Fact]
	public void TheSpawnPointListMakesAnItemPerStringAndReportsClicks()
	{
		Boot.Level("Level04");
		// Opening the debug menus fills the spawn point list, and the short run lets that happen
		// before the items are read.
		UISystem.Get().ToggleDebugMenus();
		Boot.Run(0.1f);
		WaveEditorPanel editor = UISystem.Get().m_waveEditorPanel;
		SpawnPointList list = editor.m_spawnPointsList;

		UIListItemButton[] items = list.m_contentPanel.GetComponentsInChildren<UIListItemButton>();
		// Level04 has two spawn points, and the list holds one button per point, in order.
		Assert.Equal(new[] { "SpawnPoint0", "SpawnPoint1" }, items.Select(i => i.GetText()));

		items[1].OnListItemClick();
		Assert.Equal("SpawnPoint1", list.m_selectedPointLabel.GetText());

		// Time is advanced before checking that the cleared list has no item buttons left.
		list.ClearList();
		Boot.Run(0.1f);
		Assert.Empty(list.m_contentPanel.GetComponentsInChildren<UIListItemButton>());
	}

	[Fact]
	public void GameStringsComeFromTheTableWithPlatformTextMarkupAndCosts()
	{
		// On a mobile boot the table gives the tap wording; the default boot at the end gives the
		// click wording for the same key.
		Boot.Game(mobile: true);
		Assert.Equal("Tap to continue", GameStrings.String("Tutorial/ClickToContinue"));

		UpgradeData upgrade = ScriptableObject.CreateInstance<UpgradeData>();
		upgrade.m_damageBonus = 3;
		upgrade.m_cooldownReduction = 0.3333f;
		// Values are printed with at most two decimals and without trailing zeros, so 0.3333 shows
		// as 0.33 and 0.5 as 0.5.
		Assert.Equal("Adds 3 damage and takes 0.33 of the cooldown off.", GameStrings.String("Upgrade/Description", upgrade));
		upgrade.m_cooldownReduction = 0.5f;
		Assert.Equal("Adds 3 damage and takes 0.5 of the cooldown off.", GameStrings.String("Upgrade/Description", upgrade));

		// The first argument is the cost and the second what is held. Only flour, 20 needed
		// against 10 held, is wrapped in red; the 2 spice against 2 held is not.
		Assert.Equal("1 Egg, <color=red>20 Flour</color>, 2 Spice", GameStrings.ResourceCostString(new Resources(1, 20, 2), new Resources(3, 10, 2)));

		// The debug flag prefixes every looked-up string with [GS].
		GameSystem.Get().m_debugSettings.m_debugGameStrings = true;
		Assert.Equal("[GS]Play", GameStrings.String("UI/Play"));
		// Console output is captured so the error a missing key prints can be checked. The finally
		// block restores the console even if the assertion fails.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Assert.Equal(string.Empty, GameStrings.String("No/Such/Key"));
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains("ERROR GameString No/Such/Key does not exist.", output.ToString());

		// A fresh boot resets the debug flag and goes back to non-mobile, so the click wording
		// returns.
		Boot.Game();
		Assert.Equal("Click to continue", GameStrings.String("Tutorial/ClickToContinue"));
	}
}
