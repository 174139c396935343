/*
 * Shows a gacha banner whose background cycles through several images with a crossfade from a back
 * texture to a front texture. SetData must run before the loop methods: it fills the image list
 * and builds the tap stream that the loop waits on. LoopRoutine advances on a tap or after six
 * seconds, fades for half a second, then moves the new image onto the back texture. StopLoopImage
 * cancels the loop and restores the first image at full opacity.
 */
using System;
using UniLinq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class GashaView : MonoBehaviour {

	public UITexture	LoopImageBack		= null;
	public UITexture	LoopImageFront		= null;
	public UITexture	GashaTitle	= null;

	/// <summary>
	/// Image at index 0 is the resting image that start and stop both restore.
	/// </summary>
	List<Texture>		mImages		= null;

	/// <summary>
	/// Emits once per tap on this object; LoopRoutine waits on its next value.
	/// </summary>
	UniRx.IObservable<UniRx.Unit>	onTapObservable	= null;

	/// <summary>
	/// Handle of the running loop so a restart or stop can cancel it.
	/// </summary>
	Coroutine	mLoopRoutine = null;

	///=========================================================
	//! データをセットする
	//!
	public void	SetData( AssetLoader assets, WebAPI.Gen.GetGashaList.GetGashaListResponse.GashaList gasha ) {
		
		// 背景画像の設定
		mImages = gasha.background_images.Keys
			.OrderBy( x => int.Parse( x ) )
			.Select( key => string.Format( "Gasha/{0}", gasha.background_images[ key ] ) )
			.Select( x => assets.Get( x ) as Texture )
			.ToList();
		// The image list above is ordered by the numeric value of each key, so keys "2" and "10"
		// give 2 then 10, not string order.
		GashaTitle.mainTexture = assets.Get( string.Format( "Gasha/{0}", gasha.title_img ) ) as Texture;
		LoopImageBack.mainTexture = mImages[ 0 ];
		
		// タップイベントを仕込む
		var eventTrrigger = gameObject.AddComponent< UIEventTrigger >();
		var onTapSubject = new UniRx.Subject< UniRx.Unit >();
		// Bridges the NGUI click callback into a UniRx stream.
		EventDelegate.Set( eventTrrigger.onClick, () => onTapSubject.OnNext( UniRx.Unit.Default ) );
		onTapObservable = onTapSubject;
	}

	///=========================================================
	//! ループ再生を開始
	//!
	public void
	StartLoopImage() {
		// Cancels any running loop so two routines never fight over the same textures.
		if ( mLoopRoutine != null ) {
			StopCoroutine( mLoopRoutine );
		}
		mLoopRoutine = StartCoroutine( LoopRoutine() );
	}

	///=========================================================
	//! ループ再生を停止
	//!
	public void
	StopLoopImage() {
		if ( mLoopRoutine != null ) {
			StopCoroutine( mLoopRoutine );
		}

		// Cleared so a later start does not try to stop an already stopped routine.
		mLoopRoutine = null;

		LoopImageBack.mainTexture = mImages[ 0 ];
		LoopImageBack.color = Color.white;
		LoopImageFront.mainTexture = null;
	}

	System.Collections.IEnumerator
	LoopRoutine() {
		
		LoopImageBack.mainTexture = mImages[ 0 ];
		LoopImageBack.color = Color.white;
		LoopImageFront.mainTexture = null;

		// 画像が１枚しかない場合はフェードしない
		if ( mImages.Count == 1 ) {
			// With a single image there is nothing to fade to, so the routine ends without
			// waiting.
			yield break;
		}

		Color clear = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		int currentIndex = 0;
		// Ends the loop once this component or its object is destroyed.
		while ( this != null && this.gameObject != null ) {
			// Timeout raises an error after six seconds and CatchIgnore swallows it, so this wait
			// ends on the first tap or the timeout.
			yield return onTapObservable
				.Take( 1 )
				.Timeout( TimeSpan.FromSeconds( 6.0 ) )
				.CatchIgnore()
				.StartAsCoroutine();

			++currentIndex;
			// Wraps around: with 3 images, index 2 becomes 3 and resets to 0.
			if ( currentIndex >= mImages.Count ) {
				currentIndex = 0;
			}
			LoopImageFront.mainTexture = mImages[ currentIndex ];
			LoopImageFront.color = clear;

			float fadeTime = 0.5f;
			float time = 0.0f;
			while ( time < fadeTime ) {
				time += Time.deltaTime;
				// t is clamped to 1; with frames of 0.2s, t runs 0.4, 0.8, then 1.0.
				float t = time/fadeTime;
				if ( t > 1.0f ) {
					t = 1.0f;
				}
				Color c = Color.white;
				c.a = t;
				LoopImageFront.color = c;
				c.a = 1.0f - t;
				LoopImageBack.color = c;
				yield return null;
			}
			
			// The front stays opaque for one frame while the back takes the new image, then the
			// back is restored and the front cleared for the next fade.
			LoopImageBack.mainTexture = mImages[ currentIndex ];
			yield return null;
			LoopImageBack.color = Color.white;
			LoopImageFront.mainTexture = null;
		}
	}
}
