/*
 * Lets the player drag one of three booster objects onto the board and, on release, apply it: eat
 * the touched item, turn it into a boom and eat it, or send a runner along its row eating every
 * cell. Update restarts ComboListener on each idle frame. ComboListener tracks press, drag and
 * release, and hands the release to one handler coroutine while the handleCombo flag blocks new
 * input. Each handler edits a bordered copy of the shared item matrix, writes it back, triggers
 * the refill and spends one booster from the cart. A first-time lesson per level, remembered in
 * PlayerPrefs, grants and highlights a booster until it is used.
 */
using UnityEngine;
using System.Collections;
using System;
using mellania;
using mellania.models;

public class ComboController : MonoBehaviour {
	private const int orderLayerInstruction = 9;	
	private const int orderLayerBooster = 5;
	/// <summary>
	/// Values start at 5, so SIX, SEVEN and EIGHT cast to 5, 6 and 7; these are passed as the popup
	/// index for the spider, popcorn and cookie-man lessons.
	/// </summary>
	private enum Indexs {SIX = 5, SEVEN, EIGHT} 
	
	/// <summary>
	/// PlayerPrefs keys whose stored "true" marks a booster lesson as shown; InitInstruction reads
	/// them and the Instruct methods write them.
	/// </summary>
	private const string INSTRUCT_SPIDER_KEY = "INSTRUCT_SPIDER_KEY";
	private const string INSTRUCT_POPCORN_KEY = "INSTRUCT_POPCORN_KEY";
	private const string INSTRUCT_COOKIEMAN_KEY = "INSTRUCT_COOKIEMAN_KEY";
	
	/// <summary>
	/// Zero vector used as the home local position that a booster snaps back to when a drag ends or
	/// is interrupted.
	/// </summary>
	private Vector3 eVector = new Vector3 (0, 0, 0);
	/// <summary>
	/// True from a press on a booster that has stock until the matching release; only while it is
	/// set does dragging move the booster.
	/// </summary>
	private bool isHold = false;
	/// <summary>
	/// Touched objects whose names start with this prefix are rejected as targets. nameOfHammer
	/// pairs with cart.spider, nameOfBoom with cart.popcorn and nameOfThunder with cart.cookie.
	/// </summary>
	public  string preNameOfCombo;
	public  string nameOfHammer;
	public  string nameOfBoom;
	public  string nameOfThunder;	
	public  EatHandler eatHandler;
	public  CartHandler cartHandler;
	
	private float hammerAnimationDuration = 0.235F;
	private float xrayDuration = 0.5F;
	private float hammerFallAnimationDuration = 1F;
	
	/// <summary>
	/// Total time for the runner to cross a row; each cell step gets this divided by
	/// InitGamePlay.col.
	/// </summary>
	private float cookieManRunningDuration = 2F;			
	
	public GameObject xrayObject;
	public GameObject hammerFallObject;
	public GameObject cookieMan;
	
	/// <summary>
	/// Object picked by the last press; it is cleared after each release that found an object.
	/// </summary>
	private GameObject comboSelected;
	private Vector3 mousePosition;
	private Vector3 from, to;
	private float epsilon = 0.1F;
	
	/// <summary>
	/// Set while a release handler runs. Update starts a new ComboListener on every idle frame, so
	/// this flag keeps those copies from reading input until the handler ends.
	/// </summary>
	private bool handleCombo = false;
	
	public GameObject spiderBooster;
	public GameObject popcornBooster;
	public GameObject cookieManBooster;
	
	private bool instructSpider = false;
	private bool instructPopcorn = false;
	private bool instructCookieMan = false;
	
	private Vector3 dialogBoxInstructPosition = new Vector3(-80, -60, 0);
	private Vector3 peopleInstructPosition = new Vector3(-50, -10, 0);
	private Vector3 arrowPosition = new Vector3();
	/// <summary>
	/// Offset that places the lesson arrow 0.2 units above the highlighted booster.
	/// </summary>
	private Vector3 arrowDelta = new Vector3(0, 0.2F, 0);
	
	/// <summary>
	/// True while a booster lesson popup is shown. It is static so InstructListener and the guards
	/// in the Instruct methods can test it.
	/// </summary>
	public static bool instructing = false;
	/// <summary>
	/// Seconds InstructListener waits before it first checks whether a lesson is due.
	/// </summary>
	private float timeWaitToInstruction = 5F;
	
	public GameObject spoon;
	
	/// <summary>
	/// True only while the runner crosses a row in HandleThunderCombo.
	/// </summary>
	public static bool usingCombo = false;
	/// <summary>
	/// Static fields keep their values when the scene is reloaded, so they are cleared here.
	/// InitInstruction must run before InstructListener reads the lesson flags.
	/// </summary>
	void Start () {
		instructing = false;
		usingCombo = false;
		InitInstruction();
		StartCoroutine(InstructListener());
	}
	
	/// <summary>
	/// Loads each lesson flag. For a lesson not yet shown, a cart count of zero is raised to one,
	/// and the lesson later adds another. For example, a new player with 0 spiders gets 1 here and
	/// 2 after InstructUseSpider.
	/// </summary>
	private void InitInstruction() {
		if(PlayerPrefs.GetString(INSTRUCT_SPIDER_KEY, "false").Equals("true")) {
			instructSpider = true;
		} else {
			instructSpider = false;
			if(CartHandler.cart.spider == 0) {
				CartHandler.cart.spider = 1;
				cartHandler.UpdateItemInCart(true);
			}
		}
		
		if(PlayerPrefs.GetString(INSTRUCT_POPCORN_KEY, "false").Equals("true")) {
			instructPopcorn = true;
		} else {
			instructPopcorn = false;
			if(CartHandler.cart.popcorn == 0) {
				CartHandler.cart.popcorn = 1;	
				cartHandler.UpdateItemInCart(true);
			}	
		}
		
		if(PlayerPrefs.GetString(INSTRUCT_COOKIEMAN_KEY, "false").Equals("true")) {
			instructCookieMan = true;
		} else {
			instructCookieMan = false;
			if(CartHandler.cart.cookie == 0) {
				CartHandler.cart.cookie = 1;
				cartHandler.UpdateItemInCart(true);
			}		
		}		
	}
	
	/// <summary>
	/// The board counts as idle when play is on, no fill or swap is pending and the refill flag is
	/// not set; only then is input read. Otherwise a booster still being held is snapped back to
	/// its home position on each frame.
	/// </summary>
	void Update () {
		if(GamePlayController.isPlay == true && ItemEventHandler.filling == false && ItemEventHandler.swapQueue == 0 && ItemEventHandler.fillItemMatrix != ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED) {
			StartCoroutine(ComboListener());
		} else if(comboSelected != null) {
			if(comboSelected.name.Equals(nameOfHammer) || comboSelected.name.Equals(nameOfBoom) || comboSelected.name.Equals(nameOfThunder)) {
				comboSelected.transform.localPosition = eVector;
			}
		}
	}
	
	/// <summary>
	/// A started coroutine runs at once up to its first yield, so press and drag are handled in the
	/// same frame. Only a release waits across frames, on a handler.
	/// </summary>
	IEnumerator ComboListener() {	
		if(handleCombo == false) {
			mousePosition = Input.mousePosition;	
			// On press, a booster with stock is picked up with a click sound, and a booster with a
			// count of zero opens the shop instead. Any other object is stored but not held, so it
			// is never dragged.
			if (Input.GetButtonDown("0") && isHold == false) { 
				comboSelected = GetObjectOnTouch(mousePosition);
				if(comboSelected != null) {
					if((comboSelected.name.Equals(nameOfHammer) && CartHandler.cart.spider > 0) || (comboSelected.name.Equals(nameOfBoom) && CartHandler.cart.popcorn > 0) || (comboSelected.name.Equals(nameOfThunder) && CartHandler.cart.cookie > 0)) {
						SoundController.sound.Click();
						
						isHold = true;
					} else if ((comboSelected.name.Equals(nameOfHammer) && CartHandler.cart.spider == 0) || ((comboSelected.name.Equals(nameOfBoom) && CartHandler.cart.popcorn == 0) || (comboSelected.name.Equals(nameOfThunder) && CartHandler.cart.cookie == 0))) {
						cartHandler.HandleShopBtn();
					}
				}
			} else if(isHold == true && Input.GetButton("0")) { 
				if(comboSelected != null) {
					// The pointer is converted to world space and flattened to z=0, which keeps
					// the booster on the board plane.
					to = Camera.main.ScreenToWorldPoint(new Vector3 (mousePosition.x, mousePosition.y, 0));
					to = new Vector3(to.x, to.y, 0);
					comboSelected.transform.position = to;
				}
			} else if(Input.GetButtonUp("0") && isHold == true) {
				
				if(comboSelected != null) {
					handleCombo = true;			
					// Counts are checked again at release; if none matches, the last branch just
					// returns the booster home.
					if(comboSelected.name.Equals(nameOfHammer) && CartHandler.cart.spider > 0) {		
						yield return StartCoroutine(HandleSpoonCombo(mousePosition));
					} else if(comboSelected.name.Equals(nameOfBoom) && CartHandler.cart.popcorn > 0) {
						yield return StartCoroutine(HandleBoomCombo(mousePosition));
					} else if(comboSelected.name.Equals(nameOfThunder) && CartHandler.cart.cookie > 0) {
						yield return StartCoroutine(HandleThunderCombo(mousePosition));
					} else if(comboSelected.name.Equals(nameOfHammer) || comboSelected.name.Equals(nameOfBoom) || comboSelected.name.Equals(nameOfThunder)) {
						comboSelected.transform.localPosition = eVector;
					}
					comboSelected = null;
				}
				
				// Both flags are reset even when nothing was selected, so the next press can start
				// a new drag.
				handleCombo = false;
				isHold = false;
			}
		}		
		yield return null;
	}
	
	/// <summary>
	/// A 2D raycast with zero direction returns the collider lying under the point; its object is
	/// returned, or null when there is none. Only objects with a Collider2D can be hit, which is
	/// why disabling a booster's collider makes it unpickable.
	/// </summary>
	private GameObject GetObjectOnTouch(Vector3 touchPosition) { 
		var touchWorldPosition = Camera.main.ScreenToWorldPoint(touchPosition);
		Vector2 touchPos = new Vector2(touchWorldPosition.x, touchWorldPosition.y);
		RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
		 
		if (hit) {
			return hit.transform.gameObject;
		}		
		return null;
	}
	
	//handle hammer unit combo
	private IEnumerator HandleHammerCombo(Vector3 mousePosition) {
		Debug.Log("HandleHammerCombo");
		//hammer animation
		StartCoroutine(HandleHammerEffect(comboSelected));		

		yield return new WaitForSeconds(hammerAnimationDuration);		
		
		comboSelected.SetActive(false);
		
		yield return new WaitForSeconds(hammerFallAnimationDuration / 2);
		
		//check obj on touch
		GameObject obj = GetObjectOnTouch(mousePosition);
		if(obj != null && !obj.name.StartsWith(preNameOfCombo)) {
			Cookie item = ItemHandler.FindItemWithGameObject(ItemEventHandler.itemMatrix, obj);
					
			if(item.GetCanEat()) {
				if(instructing == true) {
					HideInstructUseCombo();
				}
				
				yield return StartCoroutine(HandleXrayEffect(obj));
				
				StartCoroutine(HandleEatHammerCombo(obj));
			}
		}

		if(comboSelected != null) {
			yield return new WaitForSeconds(hammerFallAnimationDuration/2);
			comboSelected.transform.localPosition = eVector;
			comboSelected.SetActive(true);
		}		

		yield return null;
	}
	
	//handle animation for hammer
	private IEnumerator HandleHammerEffect(GameObject obj) {
		Debug.Log("HandleHammerEffect");
		//hammer animation
		if(obj != null) {
			Animator hammerAnimator = obj.GetComponent<Animator>();
			if(hammerAnimator != null) {
				hammerAnimator.SetBool ("isDrag", true);
				
				yield return new WaitForSeconds(hammerAnimationDuration);
				
				hammerAnimator.SetBool ("isDrag", false);			
			}
			
			//hammer fall animation
			Animator hammerFallAnimator = hammerFallObject.GetComponent<Animator>();
			if(hammerFallAnimator != null) {
				hammerFallAnimator.SetBool ("isFall", true);		
							
				yield return new WaitForSeconds(hammerFallAnimationDuration/2);
				
				hammerFallAnimator.SetBool ("isFall", false);	
			}
		}
		yield return null;
	}
	
	//handle animation for xray
	private IEnumerator HandleXrayEffect(GameObject item) {
		Debug.Log("HandleXrayEffect");
		if(xrayObject != null && item != null) {
		    float deltaX = item.transform.position.x - xrayObject.transform.position.x;
		    float deltaY = item.transform.position.y - xrayObject.transform.position.y;
		    float angle = Mathf.Atan2(deltaY, deltaX) * (180.0F / Mathf.PI);
		    
			xrayObject.renderer.enabled = true;
			xrayObject.transform.Rotate(0, 0, angle);
			
			Animator xrayAnimator = xrayObject.GetComponent<Animator>();
			if(xrayAnimator != null) {
				xrayAnimator.SetBool("isHamme", true);
				SoundController.sound.Hammer();
			}

			yield return StartCoroutine(Common.MoveObject(xrayObject, item.transform.position, xrayDuration, epsilon));
			
			xrayObject.renderer.enabled = false;
			if(xrayAnimator != null) {
				xrayAnimator.SetBool("isHamme", false);
			}
			xrayObject.transform.localPosition = eVector;
			xrayObject.transform.Rotate(0, 0, -angle);
		}
		yield return null;
	}
	
	//handle hammer unit
	private IEnumerator HandleEatHammerCombo(GameObject obj) {
		Debug.Log("HandleEatHammerCombo");
		//check obj on touch
		if(obj != null) {
			try {
				SupportController.support.ResetSuggestion();
				Cookie item = ItemHandler.FindItemWithGameObject(ItemEventHandler.itemMatrix, obj);

				Cookie[,] wrapItems = ItemHandler.CloneToWrapMatrix(ItemEventHandler.itemMatrix);			

				wrapItems = eatHandler.EatItem(wrapItems, (InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, Mathf.RoundToInt(item.GetLocalPostion().x) + 2);
				ItemEventHandler.itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(wrapItems);
			} catch (Exception e) {
				Debug.Log(e.Message);
			}				
		}		
		
		yield return new WaitForSeconds(ItemEventHandler.explodeItemDuration);
		
		ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
		
		if(CartHandler.cart.spider > 0) {
			CartHandler.cart.spider = CartHandler.cart.spider - 1;
			cartHandler.UpdateItemInCart(true);
		}
		
		yield return null;
	}	
			
	
	//handle spoon combo	
	private IEnumerator HandleSpoonCombo(Vector3 mousePosition) {
		Debug.Log("HandleSpoonCombo");
		if(comboSelected != null) {
			comboSelected.SetActive(false);		
		}		

		bool checkCanEat = false;
		
		//check obj on touch
		GameObject obj = GetObjectOnTouch(mousePosition);
		// Objects with the booster prefix are skipped, so only board items can become targets.
		if(obj != null && !obj.name.StartsWith(preNameOfCombo)) {
			Cookie item = ItemHandler.FindItemWithGameObject(ItemEventHandler.itemMatrix, obj);			
						
			//animation spoon
			if(item.GetCanEat()) {
				// The spoon is placed on the item and its skeleton animation is restarted; the
				// 0.15 s wait lets it play before the item is eaten.
				spoon.transform.position = item.GetGameObject().transform.position;
				SkeletonAnimation spa = spoon.GetComponent<SkeletonAnimation>();
				if(spa != null) {	
					spoon.GetComponent<MeshRenderer>().enabled = true;		
					spa.Reset();
				}
				SupportController.support.ResetSuggestion();
				yield return new WaitForSeconds(0.15F);
			}
			
			try {
				if(item.GetCanEat()) {
					if(instructing == true) {
						HideInstructUseCombo();
					}

					checkCanEat = true;
					// The wrapped row is (row - 1) - round(y) + 2 and the column is round(x) + 2.
					// The +2 skips the two-cell border of the wrapped copy, and y counts up from
					// the bottom while matrix rows count down. With 9 rows, an item at local (3,
					// 0) maps to [10, 5] and one at (3, 8) maps to [2, 5].
					Cookie[,] wrapItems = ItemHandler.CloneToWrapMatrix(ItemEventHandler.itemMatrix);	
					wrapItems = eatHandler.EatItem(wrapItems, (InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, Mathf.RoundToInt(item.GetLocalPostion().x) + 2);
					// The shared matrix is replaced only after EatItem returns; if an exception is
					// thrown, it is logged and the write-back is skipped.
					ItemEventHandler.itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(wrapItems);
				}				
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
			
			// The booster is spent only when something was eaten. After the explosion time the
			// spoon is hidden, the refill flag is set and one spider is removed, never going below
			// zero.
			if(checkCanEat == true) {	
				yield return new WaitForSeconds(ItemEventHandler.explodeItemDuration);
				
				spoon.GetComponent<MeshRenderer>().enabled = false;
				
				ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);				
				
				if(CartHandler.cart.spider > 0) {
					CartHandler.cart.spider = CartHandler.cart.spider - 1;
					cartHandler.UpdateItemInCart(true);
				}				
			}
		}
		
		// The booster is reactivated at its home position whether or not a target was hit.
		if(comboSelected != null) {
			comboSelected.transform.localPosition = eVector;
			comboSelected.SetActive(true);			
		}	
		
		yield return null;
	}
		
	//handle boom unit combo
	private IEnumerator HandleBoomCombo(Vector3 mousePosition) {	
		Debug.Log("HandleBoomCombo");
		
		if(comboSelected != null) {
			comboSelected.SetActive(false);		
		}		

		bool checkCanEat = false;
		
		//check obj on touch
		GameObject obj = GetObjectOnTouch(mousePosition);
		if(obj != null && !obj.name.StartsWith(preNameOfCombo)) {			
			try {
				Cookie item = ItemHandler.FindItemWithGameObject(ItemEventHandler.itemMatrix, obj);
				if(item.GetCanEat()) {
					if(instructing == true) {
						HideInstructUseCombo();
					}

					checkCanEat = true;
					SupportController.support.ResetSuggestion();
					Cookie[,] wrapItems = ItemHandler.CloneToWrapMatrix(ItemEventHandler.itemMatrix);
					
					// The target in the wrapped copy is retyped as Cookie.boom before EatItem, so
					// EatItem receives it as a boom item; the wait below uses explodeBoomDuration
					// instead.
					wrapItems[(InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, Mathf.RoundToInt(item.GetLocalPostion().x) + 2].SetItemType(Cookie.boom);
				
					wrapItems = eatHandler.EatItem(wrapItems, (InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, Mathf.RoundToInt(item.GetLocalPostion().x) + 2);
					ItemEventHandler.itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(wrapItems);
				}								
			} catch (Exception e) {
				Debug.Log(e.Message);
			} 
			
			// The refill and the popcorn decrement happen only when an item was eaten.
			if(checkCanEat == true) {
				yield return new WaitForSeconds(ItemEventHandler.explodeBoomDuration);
				
				ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
				
				if(CartHandler.cart.popcorn > 0) {
					CartHandler.cart.popcorn = CartHandler.cart.popcorn - 1;
					cartHandler.UpdateItemInCart(true);
				}
			}
		}
		
		if(comboSelected != null) {
			comboSelected.transform.localPosition = eVector;
			comboSelected.SetActive(true);			
		}			
		yield return null;
	}
		
	//handle thunder unit combo
	private IEnumerator HandleThunderCombo(Vector3 mousePosition) {
		Debug.Log("HandleThunderCombo");
		if(comboSelected != null) {
			comboSelected.SetActive(false);		
		}		
		
		//check obj on touch
		GameObject obj = GetObjectOnTouch(mousePosition);
		if(obj != null && !obj.name.StartsWith(preNameOfCombo) && cookieMan != null) {
			if(instructing == true) {
				HideInstructUseCombo();
			}
			
			SupportController.support.ResetSuggestion();
			
			usingCombo = true;
			
			// The runner eats cells one by one in this copy. The shared matrix is replaced only
			// after the run and the explosion wait, so other code sees the old board until then.
			Cookie[,] wrapItems = ItemHandler.CloneToWrapMatrix(ItemEventHandler.itemMatrix);			
			int colLength = wrapItems.GetLength(1); 
			
			Cookie item = ItemHandler.FindItemWithGameObject(ItemEventHandler.itemMatrix, obj);
			
			// The runner starts at local x -1, one unit left of column 0, on the target's row.
			cookieMan.transform.localPosition = new Vector3(-1, obj.transform.localPosition.y, 0);
			cookieMan.SetActive(true);
			Animator cookieManRunning = cookieMan.GetComponent<Animator>();
			if(cookieManRunning != null) {
				cookieManRunning.SetBool("isRunning", true);
				SoundController.sound.ExlodedThunder();
			}
			// Indices 2 to colLength - 3 are the real columns of the wrapped row. Each step moves
			// the runner half a unit below the cell over cookieManRunningDuration / col seconds,
			// then eats that cell. With 8 columns, each step takes 2 / 8 = 0.25 s.
			for(int i = 2; i < colLength - 2; i ++) {					
				//move game object to cell
				Vector3 position = wrapItems[(InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, i].GetLocalPostion();
				position = position - new Vector3(0, 0.5F, 0);
				yield return StartCoroutine(Common.MoveLocalObject(cookieMan, position, (cookieManRunningDuration / InitGamePlay.col), epsilon));
				wrapItems = eatHandler.EatItem(wrapItems, (InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, i);
			}			
			
			// Index col - 1 + 2 is the last real column, and the runner takes one more step to
			// leave one unit to its right.
			Vector3 lastPosition = wrapItems[(InitGamePlay.row - 1) - Mathf.RoundToInt(item.GetLocalPostion().y) + 2, InitGamePlay.col - 1 + 2].GetLocalPostion();
			lastPosition = lastPosition + new Vector3(1, -0.5F, 0);
			yield return StartCoroutine(Common.MoveLocalObject(cookieMan, lastPosition, (cookieManRunningDuration / InitGamePlay.col), epsilon));
			
			if(cookieManRunning != null) {
				cookieManRunning.SetBool("isRunning", false);
			}
			
			cookieMan.SetActive(false);
			
			yield return new WaitForSeconds(ItemEventHandler.explodeItemDuration);
			ItemEventHandler.itemMatrix = ItemHandler.RestoreWrapToOrginalMatrix(wrapItems);
			
			ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);		
			
			// The cookie count drops once per run, however many cells were eaten. usingCombo is
			// cleared only on this path.
			if(CartHandler.cart.cookie > 0) {
				CartHandler.cart.cookie = CartHandler.cart.cookie - 1;		
				cartHandler.UpdateItemInCart(true);		
			}
			
			usingCombo = false;
		}

		if(comboSelected != null) {
			comboSelected.transform.localPosition = eVector;
			comboSelected.SetActive(true);			
		}
				
		yield return null;
	}
	//end handle thunder unit combo
	
	public IEnumerator InstructListener() {
		yield return new WaitForSeconds(timeWaitToInstruction);
		if(InitGamePlay.levelConf.level == 1 && instructSpider == false) {
			while(SupportController.support.instructing || ComboController.instructing || ItemEventHandler.swapQueue > 0 || ItemEventHandler.filling|| GamePlayController.isPlay == false) {
				yield return new WaitForSeconds(1F);
			}
			
			InstructUseSpider();
		} else if(InitGamePlay.levelConf.level == 2 && instructPopcorn == false) {
			while(SupportController.support.instructing || ComboController.instructing || ItemEventHandler.swapQueue > 0 || ItemEventHandler.filling|| GamePlayController.isPlay == false) {
				yield return new WaitForSeconds(1F);
			}
			
			InstructUsePopcorn();
		} else if(InitGamePlay.levelConf.level == 3 && instructCookieMan == false) {
			while(SupportController.support.instructing || ComboController.instructing || ItemEventHandler.swapQueue > 0 || ItemEventHandler.filling|| GamePlayController.isPlay == false) {
				yield return new WaitForSeconds(1F);
			}
			
			InstructUseCookieMan();
		}
		
		yield return null;
	}

	/// <summary>
	/// The guard lets only one lesson show at a time and each lesson at most once. It sets the
	/// shared flag and grants one extra spider. The spider booster is lifted to sorting order 9,
	/// above the others' 5, and the other two colliders are disabled so only it can be picked.
	/// Finally the popup is shown with an arrow over the booster, and the key is stored so the
	/// lesson is not repeated.
	/// </summary>
	public void InstructUseSpider() {
		if(GamePlayController.isPlay == true && SupportController.support.instructing == false && ComboController.instructing == false && instructSpider == false) {
			instructing = true;
			
			instructSpider = true;
			
			CartHandler.cart.spider = CartHandler.cart.spider + 1;
			cartHandler.UpdateItemInCart(false);
			
			spiderBooster.renderer.sortingOrder = orderLayerInstruction;
			try {
				popcornBooster.GetComponent<Collider2D>().enabled = false;
				cookieManBooster.GetComponent<Collider2D>().enabled = false;
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
			
			arrowPosition = spiderBooster.transform.position + arrowDelta;
			
			PopupController.popup.PopupInstruction(dialogBoxInstructPosition, peopleInstructPosition, arrowPosition, (int)Indexs.SIX, true);
			
			//store to User Defaults
			PlayerPrefs.SetString(INSTRUCT_SPIDER_KEY, "true");
		}
	}
	
	/// <summary>
	/// Same steps as InstructUseSpider, applied to the popcorn booster with popup index 6.
	/// </summary>
	public void InstructUsePopcorn() {
		if(GamePlayController.isPlay == true && SupportController.support.instructing == false && ComboController.instructing == false && instructPopcorn == false) {
			instructing = true;
			
			instructPopcorn = true;
			
			CartHandler.cart.popcorn = CartHandler.cart.popcorn + 1;
			cartHandler.UpdateItemInCart(false);
			
			popcornBooster.renderer.sortingOrder = orderLayerInstruction;
			try {
				spiderBooster.GetComponent<Collider2D>().enabled = false;
				cookieManBooster.GetComponent<Collider2D>().enabled = false;
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
			
			arrowPosition = popcornBooster.transform.position + arrowDelta;
			
			PopupController.popup.PopupInstruction(dialogBoxInstructPosition, peopleInstructPosition, arrowPosition, (int)Indexs.SEVEN, true);
			//store to User Defaults
			PlayerPrefs.SetString(INSTRUCT_POPCORN_KEY, "true");
		}
	}

	/// <summary>
	/// Same steps as InstructUseSpider, applied to the cookie-man booster with popup index 7.
	/// </summary>
	public void InstructUseCookieMan() {
		if(GamePlayController.isPlay == true && SupportController.support.instructing == false && ComboController.instructing == false && instructCookieMan == false) {
			instructing = true;
			
			instructCookieMan = true;
			
			CartHandler.cart.cookie = CartHandler.cart.cookie + 1;
			cartHandler.UpdateItemInCart(false);
			
			cookieManBooster.renderer.sortingOrder = orderLayerInstruction;
			try {
				spiderBooster.GetComponent<Collider2D>().enabled = false;
				popcornBooster.GetComponent<Collider2D>().enabled = false;
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
			
			arrowPosition = cookieManBooster.transform.position + arrowDelta;
			
			PopupController.popup.PopupInstruction(dialogBoxInstructPosition, peopleInstructPosition, arrowPosition, (int)Indexs.EIGHT, true);
			//store to User Defaults
			PlayerPrefs.SetString(INSTRUCT_COOKIEMAN_KEY, "true");
		}		
	}

	
	/// <summary>
	/// Called by the handlers when a booster is used during a lesson, and does nothing unless a
	/// lesson is showing. It returns all three boosters to sorting order 5 and re-enables their
	/// colliders, undoing what the Instruct methods changed.
	/// </summary>
	public void HideInstructUseCombo() {
		if(instructing == true) {
			instructing = false;
			PopupController.popup.HideInstruction();
			
			spiderBooster.renderer.sortingOrder = orderLayerBooster;
			popcornBooster.renderer.sortingOrder = orderLayerBooster;
			cookieManBooster.renderer.sortingOrder = orderLayerBooster;
			try {
				spiderBooster.GetComponent<Collider2D>().enabled = true;
				popcornBooster.GetComponent<Collider2D>().enabled = true;
				cookieManBooster.GetComponent<Collider2D>().enabled = true;
			} catch (Exception e) {
				Debug.Log(e.Message);
			}
		}
	}
}
