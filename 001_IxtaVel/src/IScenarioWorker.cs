/// <summary>
/// ScenarioCoreに登録されてシナリオのコマンドを処理するクラス。
/// </summary>
public interface IScenarioWorker
{
	// 登録時
	void InitAsScenarioWorker(ScenarioCore core);

	// 登録解除時
	void TermAsScenarioWorker();

	// trueの間はスクリプトの解釈を止める
	bool IsBlockInterpret();

	// コマンドの戻り値
	object GetRetValue();
}
