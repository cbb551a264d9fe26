/*
 * Removes one lock layer from a cookie in the item grid and plays the matching explosion.
 * ExplodedLockedItem changes the grid in place: a chocolate cell becomes normal and selected, and
 * a chocolatex2 cell is replaced by a new single-layer chocolate cookie. The outgoing object goes
 * to a coroutine that waits for any magic explosion, awards bonus points, animates, counts down
 * the shared lockItemNumber and destroys the object. Only the single-layer path clears
 * ItemEventHandler.hasZiczac, when the counter reaches zero.
 */
using UnityEngine;
using System.Collections;
using mellania;
using mellania.models;

public class LockedController : MonoBehaviour
{
		/// <summary>
		/// Bonus points passed to BonusScore each time one lock layer is removed.
		/// </summary>
		private const int scoreLockExploded = 20;
		/// <summary>
		/// Static, so every instance shares it; both coroutines decrement it and never take it
		/// below zero.
		/// </summary>
		public static int lockItemNumber;
		public static readonly float explodeChocolateDuration = 0.4f;
		public static readonly float explodeChocolatex2Duration = 0.5f;
	
		// Use this for initialization
		void Start ()
		{
				lockItemNumber = 0;
		}
	
		/// <summary>
		/// Returns the same array it received, after changing the cell at rowIndex, colIndex; other
		/// cell types are left as they are.
		/// </summary>
		public Cookie[,] ExplodedLockedItem (Cookie[,] items, int rowIndex, int colIndex, bool fireMagic = false)
		{
				if (items [rowIndex, colIndex].GetItemType ().Equals (Cookie.chocolate)) {
						items [rowIndex, colIndex].SetItemType (Cookie.normal);
						items [rowIndex, colIndex].SetSelected (true);
						StartCoroutine (ExplodedChocolate (items [rowIndex, colIndex], fireMagic));
				} else if (items [rowIndex, colIndex].GetItemType ().Equals (Cookie.chocolatex2)) {
						items [rowIndex, colIndex].SetItemType (Cookie.chocolate);
						// The clone is placed at the old cookie's position, so the cell holds a
						// one-layer chocolate at once while the old object animates away.
						GameObject item = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.chocolatePrefabs [InitGamePlay.CHOCOLATE_INDEX], items [rowIndex, colIndex].GetLocalPostion ()); // Create new Chocolate with locked : removed
						Cookie itemTmp = new Cookie (item, Cookie.chocolate);
						itemTmp.SetLocalPostion (items [rowIndex, colIndex].GetLocalPostion ());
						// The coroutine receives the old cookie before the cell is overwritten on
						// the next line; reversing these two steps would animate and destroy the
						// new clone instead.
						StartCoroutine (ExplodedChocolatex2 (items [rowIndex, colIndex], fireMagic));
						items [rowIndex, colIndex] = itemTmp;
				}
				return items;
		}
	
	
		private IEnumerator ExplodedChocolate (Cookie item, bool fireMagic = false)
		{
				GameObject obj = item.GetGameObject ();
				
				// Reads the static flag, so the delay runs while any magic explosion is active.
				if (ItemEventHandler.fireMagic) {
					yield return new WaitForSeconds (2 * ItemEventHandler.explodeMagicDuration);
				}
				
				if (obj != null) {
						ScoreHandler.scoreHandler.BonusScore (item, scoreLockExploded);
						Animator anim = obj.GetComponent<Animator> ();
						if (anim != null) {
								anim.SetBool ("exploded", true);
								
								//Sound impediment
								SoundController.sound.ResolveImpediment ();
						}
						// The guard keeps the counter at zero or above; hasZiczac is cleared only
						// on the step that reaches zero.
						if (lockItemNumber > 0) {
								lockItemNumber--;
								if (lockItemNumber == 0) {
										ItemEventHandler.hasZiczac = false;
								}
						}
						
						// Gives the explode animation time to play before the object is destroyed.
						yield return new WaitForSeconds (explodeChocolateDuration);
						Destroy (obj);
				} 
				yield return null;
		}
		
		private IEnumerator ExplodedChocolatex2 (Cookie item, bool fireMagic = false)
		{
				GameObject obj = item.GetGameObject ();
				
				if (ItemEventHandler.fireMagic) {
					yield return new WaitForSeconds (2 * ItemEventHandler.explodeMagicDuration);
				}
				
				if (obj != null) {
						ScoreHandler.scoreHandler.BonusScore (item, scoreLockExploded);
					
						// Hides the parent sprite so that only its children show the explosion.
						obj.renderer.enabled = false;
					
						//Sound impediment
						SoundController.sound.ResolveImpediment ();
						Transform[] ts = mellania.Common.GetTransformsOfChilds (obj);
						foreach (Transform t in ts) {
								t.gameObject.renderer.enabled = true;
								Animator anim = t.gameObject.GetComponent<Animator> ();
								if (anim != null) {
										anim.SetBool ("exploded", true);
										SpriteRenderer spr = t.gameObject.GetComponent<SpriteRenderer> ();
										// Each child fades from its current alpha over the same
										// 0.5 s that this coroutine waits before destroying the
										// parent.
										float alpha = spr.color.a;
										StartCoroutine (mellania.Common.FadeOut (spr, alpha, explodeChocolatex2Duration));				
								}
						
						}
						
						if (lockItemNumber > 0) {
								lockItemNumber--;
						}
						yield return new WaitForSeconds (explodeChocolatex2Duration);
						Destroy (obj);
				} 
				yield return null;
		}


}
