namespace ScenarioDefinition
{
	/// <summary>
	/// Scenario command IDs. Scripts store these as numbers, so existing values must not shift. Add
	/// new commands just before CommandMax.
	/// </summary>
	public enum Command
	{
		// Run adding a selection item.
		AddSelectItem = 0,
		// Run text addition to the talk window.
		AddTalkWindowText,
		// Run screen fade-in.
		FadeIn,
		// Run screen fade-out.
		FadeOut,
		// Run behavior of obtaining the element of the specified index from the array.
		GetValueInArray,
		// Run background sprite non-display.
		HideBgSprite,
		// Run the dialog window non-display.
		HideDialogWindow,
		// Run event sprite non-dispalay.
		HideEventSprite,
		// Run place caption window non-display.
		HideLocationWindow,
		// Run character model non-display.
		HideModel,
		// Run the talk window non-display.
		HideTalkWindow,
		// Run selection item initialization.
		InitSelectItems,
		// Run BGM (FG) playback.
		PlayBgm,
		// Run BGM (BG) playback.
		PlayEnv,
		// Run SE playback.
		PlaySe,
		// Run character voice playback.
		PlayVoice,
		// Run character model preloading.
		PreLoadModel,
		// Run cheek drawing.
		// @note Old one, no use.
		SetCheekBrush,
		// Run dialog window text settings.
		SetDialogWindowText,
		// Run the settings of the distance level of a character.
		SetDistanceLv,
		// Run the expression settings of the eye of a character.
		SetEyeExpression,
		// Run the setting of the eye opening and eye closing of a character.
		SetEyeOpen,
		// Run a character's idle motion setting.
		SetIdleMotion,
		// Run palce caption window text settings.
		SetLocationWindowText,
		// Run character model settings.
		SetModel,
		// Run the mouth expression setting of a character.
		SetMouthExpression,
		// Run a character's one time motion setting.
		SetOneShotMotion,
		// Run talk window text settings.
		SetTalkWindowText,
		// Run the visibility setting of the talk window.
		// @note This isn't work when the text display is still doing. The command runs after display is done.
		SetTalkWindowVisibility,
		// Run screen shaking.
		ShakeScreen,
		// Run background sprite display.
		ShowBgSprite,
		// Run display of the dialog window.
		ShowDialogWindow,
		// Run event sprite display.
		ShowEventSprite,
		// Run display of place caption window.
		ShowLocationWindow,
		// Run character model display.
		ShowModel,
		// Run selection window display.
		ShowSelectWindow,
		// Run display of talk window.
		ShowTalkWindow,
		// Run Idol skinship event.
		StartSkinship,
		// Run vibration function.
		StartVibration,
		// Run BGM (FG) stop.
		StopBgm,
		// Run BGM (BG) stop.
		StopEnv,
		// Run SE stop.
		StopSe,
		// Run all SE stop.
		StopAllSe,
		// Run sound stop.
		// @note BGM and ENV returns to specified volume gradually. This is difference with BGM and ENV stoping command.
		StopSound,
		// Run voice stop.
		StopVoice,

		/// <summary>
		/// Count of commands. Keep it last.
		/// </summary>
		CommandMax
	};

	public enum TEXT_MODE
	{
		SCRIPT_TEXT = 0,	// Character / Numeric (0~9,:;<=>?@) to convert conversion table (translation required)
		TXTRES_NICKNAME,	// Convert @NN@ to nickname (do not translate)
	};
}
