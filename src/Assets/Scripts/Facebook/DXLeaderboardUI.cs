/*
 * Popup listing the player's friends and their scores through Facebook Graph API calls. When the
 * show tween ends, it either shows a preset error text or loads data. The friends request fills
 * the ScoreGrid children in order, and each filled row then sends its own scores request that
 * updates that row when the reply arrives. Refresh reruns the same load, and invite sends an app
 * request.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;

namespace IXTEVIO.Views
{
    public class DXLeaderboardUI : Popups
    {
        /// <summary>
        /// If set, this text is shown when the popup opens, and the leaderboard is not loaded.
        /// </summary>
        public string ErrorString
        {
            get;
            set;
        }

        public UILabel ErrorLabel;
        public Transform ScoreGrid;

        public override void OnTweenFinished()
        {
            if (IsShowing)
            {
                if (string.IsNullOrEmpty(ErrorString))
                {
                    RefreshLeaderboard();
                }
                else
                {
                    ErrorLabel.gameObject.SetActive(true);
                    ErrorLabel.text = ErrorString;
                }
            }
        }

        void RefreshLeaderboard()
        {
            LoadingIndicator.Show();

            string query = "/me/friends";         
            FB.API(query,
                   HttpMethod.GET,
                   result =>
                   {
                       // A cancelled request takes the failure branch even when its Error text is
                       // empty, and the label then shows that empty text.
                       if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
                       {
                           ErrorLabel.gameObject.SetActive(false);
                           LoadingIndicator.Hide();

                           // Without a data key the grid keeps its old rows, though the loader and
                           // error label are already hidden.
                           if (result.ResultDictionary.ContainsKey("data"))
                           {
                               var datas = result.ResultDictionary["data"] as List<object>;

                               bool hasData = !(datas == null || datas.Count == 0);

                               // Row i shows friend i; rows past the friend count are hidden and
                               // friends past the row count are not shown. Example: 5 rows and 3
                               // friends leave rows 3 and 4 hidden.
                               for (int i = 0; i < ScoreGrid.childCount; ++i)
                               {                            
                                   if (!hasData || i >= datas.Count)
                                   {
                                       ScoreGrid.GetChild(i).gameObject.SetActive(false);
                                       continue;
                                   }

                                   var data = (Dictionary<string, object>)datas[i];
                                   var sItem = ScoreGrid.GetChild(i).gameObject;
                                   sItem.SetActive(true);

                                   var sI = sItem.GetComponent<LeaderboardScoreItem>();

                                   var userID = data["id"].ToString();
                               
                                   // The placeholders stay until the scores reply arrives; a
                                   // failed, cancelled or empty reply leaves them as "--".
                                   sI.SetView(null, data["name"].ToString(), "--", "--");
                               
                                   // sI is declared inside the loop body, so each callback updates
                                   // its own row.
                                   FB.API("/" + userID + "/scores", HttpMethod.GET, r =>
                                   {
                                       if (!r.Cancelled && string.IsNullOrEmpty(r.Error) && r.ResultDictionary != null
                                           && r.ResultDictionary.ContainsKey("data"))
                                       {
                                           var scores = r.ResultDictionary["data"] as List<object>;                                       
                                           if (scores != null && scores.Count > 0)
                                           {
                                               // Only the first entry of the scores list is shown.
                                               var curData = scores[0] as Dictionary<string, object>;
                                               sI.SetScoresView(curData["score"].ToString());                                          
                                           }                                    
                                       }
                                   });
                               }
                           
                           }
                       }
                       else
                       {
                           LoadingIndicator.Hide();                           
                           ErrorLabel.text = result.Error;
                           ErrorLabel.gameObject.SetActive(true);
                       }
                   });
        }

        public void OnRefreshButtonClicked()
        {
            RefreshLeaderboard();
        }

        public void OnInviteButtonClicked()
        {
            // Sends a request with a fixed message and no recipients, filters or data given; the
            // callback ignores the outcome.
            FB.AppRequest(
                "Come and Face me bro!!",
                null,
                null,
                null,
                null,
                null,
                null,                
                result =>
                {
                }
            );
        }
    }
}
