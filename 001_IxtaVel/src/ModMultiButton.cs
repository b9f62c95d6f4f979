/*
 * Turns an array of MultiButtonParam entries into text buttons laid out by ModuleFrame with a 24
 * gap. The buttons share this module's handler, so each one's ui_event reaches the same place. The
 * frame is attached as a child, and the module takes the frame's size, with extra height added.
 */
using UnityEngine;
using System.Collections.Generic;


public class ModMultiButton : ModuleBase {
	// 隣り合うボタンとのマージン
	private const float BTN_MARGIN = 24f;
	// sprite の width/height に合わせるとすっぽ抜けて見えてしまうので大きめに定義しておく
	private const float HEIGHT_MARGIN = 48f;

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Setup(param as MultiButtonParam[]);
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	private void Setup(MultiButtonParam[] param) {
		List<ModuleFrame.BuildConfig> btn_config = new List<ModuleFrame.BuildConfig>();
		foreach (var p in param) {
			ModuleFrame.BuildConfig config = new ModuleFrame.BuildConfig();
			ModTextBtn.Param btn_param = new ModTextBtn.Param();
			btn_param.text = p.text;
			btn_param.call_event = p.ui_event;
			config.type = Module.TYPE.TEXT_BUTTON;
			config.param = btn_param;
			btn_config.Add(config);
		}
		var module = ModuleFrame.Build(btn_config.ToArray(), BTN_MARGIN, m_handler);
		GameObjectUtil.Attatch(module.gameObject, gameObject, true);
		Width = module.Width;
		Height = module.Height + HEIGHT_MARGIN;
	}
}
