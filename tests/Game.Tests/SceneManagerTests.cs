/*
 * Drives a booted Player through scene changes and errors, checking SceneManager's change events,
 * the Engine's root objects, the back button and the screen text. Each test settles after every
 * act, because changes and dialogs only take effect over the frames Settle runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UniRx;
using UnityEngine;
using WebAPI;
using Xunit;

namespace Game.Tests
{
	public class SceneManagerTests
	{
		[Fact]
		public void ARunningChangeGivesWayToTheLatestOfTheChangesAskedMeanwhile()
		{
			using (var player = new Player())
			{
				player.Boot();
				player.Settle();
				var changes = new List<string>();
				SceneManager.ChangeSceneEventDispatcher.Subscribe(changes.Add);

				SceneManager.ChangeScene("SceneA");
				SceneManager.ChangeScene("SceneB");
				SceneManager.ChangeScene("SceneC");
				// All three requests come in the same frame. The list must hold SceneC alone, so
				// the first two never raise their event or leave a root object.
				player.Settle();

				Assert.Equal(new[] { "SceneC" }, changes);
				Assert.Contains(Engine.RootObjects, o => o.name == "SceneC");
				Assert.DoesNotContain(Engine.RootObjects, o => o.name == "SceneA" || o.name == "SceneB");
			}
		}

		[Fact]
		public void AChangeDropsTheBackButtonCallbacksOfTheScenesItUnloads()
		{
			using (var player = new Player())
			{
				player.Boot();
				player.Settle();
				bool called = false;
				// The callback is added before the change. The change must hide the button and
				// drop the callback, so the click below calls nothing.
				CommonUI.BackButton.AddCallback(() => called = true);
				SceneManager.ChangeScene("SceneA");
				player.Settle();

				Assert.False(CommonUI.BackButton.gameObject.activeSelf);
				CommonUI.BackButton.SendMessage("OnClick");
				Assert.False(called);
			}
		}

		public static IEnumerable<object[]> Errors()
		{
			// Each row pairs an error with the dialog title it must show.
			yield return new object[] { new WebAPIException("", 0, 0, true), "更新データがあります。\nタイトル画面へ戻ります。" };
			yield return new object[] { new WebAPIException("", 90004, 0, false), "セッションがタイムアウトしました。" };
			yield return new object[] { new WebAPIException("", 91001, 0, false), "エラーが発生しました\ncode=91001" };
			yield return new object[] { new CrossDateLineException(), "日付が変わりました" };
		}

		[Theory]
		[MemberData(nameof(Errors))]
		public void AnErrorOpensItsDialogWhoseButtonRestartsFromTheTitle(Exception error, string title)
		{
			using (var player = new Player())
			{
				player.Boot();
				player.Settle();
				SceneManager.ChangeScene("SceneA");
				player.Settle();

				SceneManager.ErrorHandler(error);
				player.Settle();
				Assert.Contains(title, player.Screen());

				// Date-line errors and version updates close with OK, the rest with the
				// back-to-title button. Either tap must close the dialog and load TitleScene.
				player.Tap(error is CrossDateLineException || ((WebAPIException)error).ServerVersionUpdate ? "OK" : "タイトルに戻る");
				player.Settle();
				Assert.DoesNotContain(title, player.Screen());
				Assert.Contains(Engine.RootObjects, o => o.name == "TitleScene");
			}
		}

		[Fact]
		public void MaintenanceHidesTheOverlaysAndChangesToTheMaintenanceScene()
		{
			using (var player = new Player())
			{
				player.Boot();
				player.Settle();
				CommonUI.OpenErrorDialog("dialog", "OK", () => { });
				player.Settle();

				// With this third argument the handler closes the open dialog and loads
				// MaintenanceScene.
				SceneManager.ErrorHandler(new WebAPIException("", 0, 1, false));
				player.Settle();
				Assert.DoesNotContain("dialog", player.Screen());
				Assert.Contains(Engine.RootObjects, o => o.name == "MaintenanceScene");
			}
		}
	}
}
