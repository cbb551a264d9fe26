/*
 * Leaderboard row: AssignValues stores the two strings as fields and writes name, score and sprite
 * into the linked Text and Image widgets.
 */
using UnityEngine;
using UnityEngine.UI;
using VGLib;

namespace ObraNor{
	public class ListItemLeaderboard : MonoBehaviour {			
		public string fId;
		public string picUrl;
		
		public Text txtName;
		public Text txtScore;
		public Image imgPic;
		
		/// <summary>
		/// txtName, txtScore and imgPic must be assigned first, because their properties are set
		/// directly.
		/// </summary>
		public void AssignValues(string fId, string picUrl, string txtName, string txtScore, Sprite imgPic) {
			this.fId = fId;
			this.picUrl = picUrl;

			this.txtName.text = txtName;
			this.txtScore.text = txtScore;
			this.imgPic.sprite = imgPic;
		}
	}
}
