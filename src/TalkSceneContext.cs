/*
 * Prepares a talk scene before it is shown. PreLoad picks a scenario script: it is downloaded from
 * the storage server when ScriptPath is set, or, with no path and the name-registration or
 * prologue tutorial unfinished, the bundled tutorial prologue is used. It then loads every
 * resource the script's nodes reference into assets. SetNextScene only stores the scene change to
 * be invoked later.
 */
using System;
using System.Collections;
using TalkScenario;
using UniLinq;
using UniRx;
using WebAPI;

public class TalkSceneContext : ISceneContext {

	public string ScriptPath { get; set; }
	public System.Action CallChangeScene { get; private set; }
	public bool TutorialScript { get; private set; }
	public TalkScenarioScript ScenarioScript { get; private set; }
	public AssetLoader assets { get; private set; }

	public void SetNextScene<T>(string nextScene, T nextSceneContext, bool showLongLoading = false) where T : ISceneContext {
		this.CallChangeScene = () => SceneManager.ChangeScene(nextScene, nextSceneContext, showLongLoading);
	}

	public IEnumerator PreLoad() {
		if (!string.IsNullOrEmpty(this.ScriptPath)) {
			var res = WebAPIConf.StorageServerPath;
			var www = ObservableWWW.Get(
				string.Format("{0}/Scenario/{1}?{2}", res, this.ScriptPath, UnityEngine.Random.Range(10000, 99999))
			).ToLazyTask();
			yield return www.Start();
			// Download failures are rethrown so whatever runs PreLoad receives them.
			if (www.Exception != null) throw www.Exception;
			this.ScenarioScript = new TalkScenarioScript(www.Result);
		} else if (!TutorialController.IsFinished(TutorialFlag.RegisterName) || !TutorialController.IsFinished(TutorialFlag.Prologue)) {
			this.TutorialScript = true;
			using (var xmlReq = new AssetLoader()) {
				var tutorialScriptPath = "Tutorial/Text/TutorialPrologueScenarioScript";
				xmlReq.Add(tutorialScriptPath);
				xmlReq.Load();
				while (!xmlReq.isDone) {
					yield return null;
				}
				if (xmlReq.error != null) throw xmlReq.error;
				var xmlAsset = xmlReq.Get(tutorialScriptPath) as UnityEngine.TextAsset;
				this.ScenarioScript = new TalkScenarioScript(xmlAsset.text);
			}
		}
		this.assets = new AssetLoader();
		// Nodes without a resource path give null and are dropped before loading.
		this.assets.Add(this.ScenarioScript.Elements.Select(x => x.GetResourcePath()).Where(x => x != null).ToArray());
		this.assets.Load();
		while (!this.assets.isDone) {
			yield return null;
		}
		if (this.assets.error != null) throw this.assets.error;
	}

}
