/*
 * Runs the puzzle game mode: the move counter, per-type collection targets, the score display and
 * the win or fail decision. InitPuzzleGameMode reads InitGamePlay.levelConf, sets the moves and
 * builds a target icon under targetBg for each listed collect type. It registers each icon's
 * count, text and collect object in three dictionaries keyed by type name. CollectType lowers a
 * count and starts HandleCollectType, which flies the cookie to its icon, updates the text or
 * marks the target finished, and pools the object. CheckMoves either opens the failure dialog or
 * starts HandleCompleteGame, which waits for the board to settle, fires the remaining moves as
 * pointer shots, then calls eatHandler.EatMagicTime. Score and moves are static so other code can
 * read them through GetScore and GetNumberMove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using mellania;
using mellania.models;
using UnityEngine.UI;

public class PuzzleHandler : MonoBehaviour
{
    /// <summary>
    /// Compared with the strings in levelConf.collectType and used as dictionary keys.
    /// </summary>
    public static readonly string TYPE1 = "Type1";
    public static readonly string TYPE2 = "Type2";
    public static readonly string TYPE3 = "Type3";
    public static readonly string TYPE4 = "Type4";
    public static readonly string TYPE5 = "Type5";
    public static readonly string TYPE6 = "Type6";

    /// <summary>
    /// Index into targetPrefabs for the type name with the same number.
    /// </summary>
    public static readonly int TYPE1_INDEX = 0;
    public static readonly int TYPE2_INDEX = 1;
    public static readonly int TYPE3_INDEX = 2;
    public static readonly int TYPE4_INDEX = 3;
    public static readonly int TYPE5_INDEX = 4;
    public static readonly int TYPE6_INDEX = 5;
    /// <summary>
    /// Added to the level's move count; at zero the level value is used unchanged.
    /// </summary>
    private const int movesExtra = 0;
    private static int moves;
    /// <summary>
    /// currentScore is the value on screen and score is the real total; UpdateScore moves the first
    /// toward the second.
    /// </summary>
    private static int currentScore;
    private static int score;
    private Vector3 finishObjectPosition = new Vector3(20f, 0f, 0f);
    private Vector3 finishObjectScale = new Vector3(0.5f, 0.5f, 1f);

    /// <summary>
    /// These three dictionaries are filled together in CreateCollectType, so a type name present in
    /// one is present in all three.
    /// </summary>
    private IDictionary<string, Text> collectTargetText = new Dictionary<string, Text>();
    private IDictionary<string, int> collectTarget = new Dictionary<string, int>();
    private IDictionary<string, GameObject> collectObjects = new Dictionary<string, GameObject>();

    public FireController fireController;
    public EatHandler eatHandler;
    public Text scoreText;
    public Text moveRemainText;
    public GameObject moveBg;
    public GameObject targetBg;
    public Vector2 sizeOfTargetBg;
    public Vector2 sizeOfType;
    public Text levelTxt;

    public string targetRemainName;
    public string collectName;

    public GameObject finishPrefab;

    /// <summary>
    /// Duration and tolerance passed to ScaleLocalObject and MoveObject when a collected item flies
    /// to its icon.
    /// </summary>
    private float collectDuration = 6f;
    private float epsilon = 0.1f;
    private Vector3 collectScale = new Vector3(0.4f,0.4f,1f);

    public static int sortingOrderCollected = 6;

	private float notifyDuration = 1f;
	private int scoreEachCollect = 50;
	/// <summary>
	/// Pause between pointer shots in FirePointer.
	/// </summary>
	private float timeNextFirePointer = 0.33f;
    public GameObject[] targetPrefabs;

	// Use this for initialization
	void Start () {
	    score = 0;
		currentScore = 0;
		scoreText.text = score.ToString();
	}

    public void InitPuzzleGameMode()
    {
        if (levelTxt!=null)
        {
            // The "00" format pads single-digit levels, for example 7 becomes "07".
            levelTxt.text = InitGamePlay.levelConf.level.ToString("00");
        }
        SetMoves(InitGamePlay.levelConf.move + movesExtra);
        //Type
        InitCollectType();
        ScoreProgressController.scoreProgressController.InitScoreProgress();
    }

    public static int GetNumberMove()
    {
        return moves;
    }

    void SetMoves(int val)
    {
        moves = val;
        moveRemainText.text = moves.ToString();
    }

    void InitCollectType()
    {
		Debug.Log ("InitCollectType...........");
		try {
			string[] collectTypes = InitGamePlay.levelConf.collectType;
			int numberTypes = collectTypes.Length;
			// Counts every entry, including unrecognized names, so collectTarget[indexTarget]
			// stays at the same position as the type in collectTypes.
			int indexTarget = 0;
			foreach (string type in collectTypes) {
				if (TYPE1.Equals (type)) {
					CreateCollectType (type, TYPE1_INDEX, numberTypes, indexTarget);
				} else if (TYPE2.Equals (type)) {
					CreateCollectType (type, TYPE2_INDEX, numberTypes, indexTarget);
				} else if (TYPE3.Equals (type)) {
					CreateCollectType (type, TYPE3_INDEX, numberTypes, indexTarget);
				} else if (TYPE4.Equals (type)) {
					CreateCollectType (type, TYPE4_INDEX, numberTypes, indexTarget);
				} else if (TYPE5.Equals (type)) {
					CreateCollectType (type, TYPE5_INDEX, numberTypes, indexTarget);
				} else if (TYPE6.Equals (type)) {
					CreateCollectType (type, TYPE6_INDEX, numberTypes, indexTarget);
				}
				indexTarget++;
			}							
		} catch (System.Exception e) {
			Debug.Log ("Errors In InitCollectType");
			Debug.Log (e.Message);
		}
	}
		
	void CreateCollectType (string typeName, int indexType, int numberType, int indexTarget)
	{
			// A type index with no matching prefab is skipped silently.
			if (0 <= indexType && indexType < targetPrefabs.Length) {
					GameObject target = (GameObject)Instantiate (targetPrefabs [indexType], new Vector3 (0, 0, 0), Quaternion.identity);
					target.transform.SetParent (targetBg.transform);
					// The first two targets sit side by side at x = -30 and x = 30, raised to y =
					// 20 when there are three or more types; each later target goes to (0, -20).
					// With three types the positions are (-30,20), (30,20) and (0,-20).
					if (indexTarget <= 1) {
							float unitFroY = 0f;
							if (numberType >= 3) {
									unitFroY = 20f;
							}
							target.transform.localPosition = new Vector3 (-30f + indexTarget * 60f, unitFroY, 0f);
					} else {
							target.transform.localPosition = new Vector3 (0f, -20f, 0f);
					}
					
					target.transform.localScale = 0.7f * InitGamePlay.iVector;
			
					if (target != null) {
							GameObject targetText = mellania.Common.GetChildGameObjectByName (target, targetRemainName);
							GameObject collect = mellania.Common.GetChildGameObjectByName (target, collectName);

							// A target is tracked only when both named children are found;
							// otherwise its icon shows, but CheckCompleteCollect never sees it.
							if (targetText != null && collect != null) {
									Text targetTextCpn = targetText.GetComponent<Text> ();
									targetTextCpn.text = InitGamePlay.levelConf.collectTarget [indexTarget].ToString ();
									// Dictionary.Add throws on a repeated type name, which ends
									// InitCollectType's loop through its catch.
									collectTarget.Add (typeName, InitGamePlay.levelConf.collectTarget [indexTarget]);
									collectTargetText.Add (typeName, targetTextCpn);
									collectObjects.Add (typeName, collect);
							}
					}
			}
	}



    /// <summary>
    /// Moves drop only while play is on and moves remain; reaching zero or finishing every target
    /// ends play, and calling it with no moves left or play already off also sets isPlay to false.
    /// </summary>
    public void MinusMoves()
    {
        if (GamePlayController.isPlay && moves > 0)
        {
            moves--;
            SetMoves(moves);
            if (moves == 0 || CheckCompleteCollect())
            {
                GamePlayController.isPlay = false;
            }
        }
        else
        {
            GamePlayController.isPlay = false;
        }
    }

    public int GetMoves()
    {
        return moves;
    }

    /// <summary>
    /// Fails only when moves are zero and some target is unfinished; completed targets start the
    /// win sequence whether or not moves remain.
    /// </summary>
    public void CheckMoves()
    {
        if (moves == 0 && !CheckCompleteCollect())
        {
            GamePlayController.isPlay = false;
            GamePlayController.isFail = true;
            GamePlayController.gamePlayController.LoadGameFailureDlg();
        }
        else if (CheckCompleteCollect())
        {
            StartCoroutine(HandleCompleteGame());
        }
    }

    /// <summary>
    /// Stops play, shows the complete popup between two waits, waits for the board to settle, sets
    /// isWin, then runs the pointer shots and the magic time in order.
    /// </summary>
    IEnumerator HandleCompleteGame()
    {
        GamePlayController.isPlay = false;
		yield return new WaitForSeconds (notifyDuration / 2);
        PopupController.popup.PopupCompleteTargetDlg(notifyDuration);
        yield return new WaitForSeconds(notifyDuration);
		
		// Polls every 0.3 s until filling and fireMagic are off and fillItemMatrix reports
		// completion.
		while (ItemEventHandler.filling || ItemEventHandler.fireMagic || ItemEventHandler.fillItemMatrix != ItemEventHandler.FILL_IEM_MATRIX_COMPLETE ) {
			yield return new WaitForSeconds(0.3f);		
		}
		
		GamePlayController.isWin = true;
        yield return StartCoroutine(FirePointer());
        yield return StartCoroutine(eatHandler.EatMagicTime());
    }

	/// <summary>
	/// The total changes at once; only the display is animated.
	/// </summary>
	public IEnumerator HandleBonusScore(int bonus) {
		score += bonus;
		StartCoroutine(UpdateScore());
		yield return null;
	}

    /// <summary>
    /// Counts up in steps of 10, one per frame, then snaps to the exact total. From 0 to 125 it
    /// shows 0, 10, …, 120 and then 125.
    /// </summary>
    IEnumerator UpdateScore()
    {
        if (currentScore < score)
        {
            for (int i = currentScore; i <= score; i+=10)
            {
                scoreText.text = i.ToString();
                yield return null;
            }
            scoreText.text = score.ToString();
            currentScore = score;
        }
        
    }

    public static int GetScore()
    {
        return score;
    }

    /// <summary>
    /// Matches by substring, so the first key containing tagName decides the result; it is true
    /// only while that type still needs items.
    /// </summary>
    public bool CheckInCollectType(string tagName)
    {
        foreach (string key in collectTarget.Keys)
        {
            if (key.Contains(tagName))
            {
                int indexTarget = 0;
                try
                {
                    collectTarget.TryGetValue(key, out indexTarget);
                    if (indexTarget > 0)
                    {
                        return true;
                    }
                    return false;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
                break;
            }
        }
        return false;
    }

    public void CollectType(Cookie item)
    {
        GameObject obj = item.GetGameObject();
        if (obj != null)
        {
            // Raises the sorting order so the item draws above the board during its flight.
            obj.renderer.sortingOrder = sortingOrderCollected;
            foreach (string key in collectTarget.Keys)
            {
                if (key.Contains(obj.tag))
                {
                    int val = 0;
                    try
                    {
                        // The stored count is replaced through Remove and Add; a count already at
                        // zero stays zero.
                        collectTarget.TryGetValue(key, out val);
                        if (val > 0)
                        {
                            val--;
                            collectTarget.Remove(key);
                            collectTarget.Add(key, val);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                    // A count already at zero still starts the animation, passing val = 0. With a
                    // target of 3, the third and any later collects both pass 0.
                    if (val >= 0)
                     {
                         StartCoroutine(HandleCollectType(item, key, val));                            
                     }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Waits for any magic explosion, awards scoreEachCollect, plays the collect animation, then
    /// updates the icon and returns the object to the pool.
    /// </summary>
    IEnumerator HandleCollectType(Cookie item, string typeName, int val)
    {
        GameObject obj = item.GetGameObject();
                
        if (ItemEventHandler.fireMagic) {
			yield return new WaitForSeconds (2 * ItemEventHandler.explodeMagicDuration);
		}        

        if (obj != null)
        {
            GameObject collectObj;
            try
            {
                collectObjects.TryGetValue(typeName, out collectObj);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                collectObj = null;
            }
            ScoreHandler.scoreHandler.BonusScore(item, scoreEachCollect);
            Animator anim = obj.GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetBool("isCollect", true);
                yield return new WaitForSeconds(ItemEventHandler.collectItemDuration);
            }
            if (collectObj != null && obj != null)
            {                
                // Scaling is started without waiting, so it runs alongside the movement; only the
                // move is awaited.
                StartCoroutine(
                    mellania.Common.ScaleLocalObject(obj, collectScale, collectDuration, epsilon)
                );
                yield return StartCoroutine(
                    mellania.Common.MoveObject(obj, collectObj.transform.position,
                        collectDuration, epsilon)
                );
                //update text
                try
                {
                    Text targetText;
                    collectTargetText.TryGetValue(typeName, out targetText);
                    if (val == 0) {
                        // At zero, the second child of the icon's parent is hidden and a finish
                        // prefab is attached under the collect object at a fixed offset and scale.
                        collectObj.transform.parent.GetChild(1).gameObject.SetActive(false);
                        GameObject finishObj = (GameObject)Instantiate(finishPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                        if (finishObj != null) {
                            finishObj.transform.SetParent(collectObj.transform);
                            finishObj.transform.localPosition = finishObjectPosition;
                            finishObj.transform.localScale = finishObjectScale;                            
                        }                        
                    } else
                    {
                        targetText.text = val.ToString();                    
                    }
                } catch (System.Exception ex)
                {
                    Debug.Log(ex.Message);
                }
                
                if (obj != null)
                {
                    obj.renderer.enabled = false;
                    // The renderer is disabled and the object goes back to the pool instead of
                    // being destroyed.
                    InitGamePlay.initGamePlay.AddToPool(obj); 
                } 
                                                               
            } else
            {
            	// Same text update as above, without the flight to the icon.
            	try
				{
					Text targetText;
					collectTargetText.TryGetValue(typeName, out targetText);
					if (val == 0)
					{
					    collectObj.transform.parent.GetChild(1).gameObject.SetActive(false);
					    GameObject finishObj = (GameObject)Instantiate(finishPrefab, new Vector3(0, 0, 0), Quaternion.identity);
					    if (finishObj != null)
					    {
					        finishObj.transform.SetParent(collectObj.transform);
					        finishObj.transform.localPosition = finishObjectPosition;
					        finishObj.transform.localScale = finishObjectScale;
					    }
					}
					else
					{
					    targetText.text = val.ToString();
					} 
				} catch (System.Exception ex)
				{
				    Debug.Log(ex.Message);
				}
            	
                if (obj != null)
                {
                    obj.renderer.enabled = false;
					InitGamePlay.initGamePlay.AddToPool(obj);
                }
            }
            
        }
        yield return null;
    }

    /// <summary>
    /// True when no tracked count is above zero, including when no types are tracked; a lookup
    /// error counts as unfinished.
    /// </summary>
    public bool CheckCompleteCollect()
    {
        int val = 0;
        foreach (string key in collectTarget.Keys)
        {
            try
            {
                collectTarget.TryGetValue(key, out val);
                if (val > 0)
                {
                    return false;
                }
            } catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Runs only with moves left: it shows the magic-time popup and lets
    /// ItemHandler.GetItemsToFirePointer mark items using the move count. The grid is then scanned
    /// row by row.
    /// </summary>
    IEnumerator FirePointer()
    {
        if (moves>0)
        {
            //Popup Magic Time
            yield return new WaitForSeconds(notifyDuration / 5);
            PopupController.popup.PopupMagicTimeDlg(notifyDuration);
            yield return new WaitForSeconds(notifyDuration);
            ItemEventHandler.itemMatrix = ItemHandler.GetItemsToFirePointer(CellEventHandler.cellMatrix, ItemEventHandler.itemMatrix, moves);
            for (int i = 0; i < InitGamePlay.row; i++)
            {
                for (int j = 0; j < InitGamePlay.col; j++)
                {
                    // A shot goes only to a selected item that has a game object and sits on a
                    // cell that is not vacancy.
                    if (ItemEventHandler.itemMatrix[i,j].GetGameObject() != null
                        && ItemEventHandler.itemMatrix[i,j].GetSelected()
                        && !CellEventHandler.cellMatrix[i,j].GetCellType().Equals(Cell.vacancy))
                    {
                        // Guarded so the counter stops at zero even if more cells are selected.
                        if (moves>0)
                        {
                            moves--;
                            moveRemainText.text = moves.ToString();
                        }            
                        SoundController.sound.FirePointerMove();            
                        StartCoroutine(fireController.FirePointer(moveBg.transform.position, ItemEventHandler.itemMatrix[i,j].GetGameObject().transform.position,i,j));
                        yield return new WaitForSeconds(timeNextFirePointer);
                    }
                }
            }
            // About 1 s after the last shot, so the final shots can land before EatMagicTime
            // starts.
            yield return new WaitForSeconds(3 * timeNextFirePointer);
        }
        yield return null;
    }
    
}
