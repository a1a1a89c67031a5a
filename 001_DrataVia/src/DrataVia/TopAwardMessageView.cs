/*
 * Shows the reward message for a rating top. It resolves the reward against the player's backend
 * data and flattens it into a list of IRewardView entries. It then passes that list to the dialog
 * window with a localized description, and the dialog's callback advances the message controller
 * to the next message.
 */
using System;
using System.Collections.Generic;
using Warship.Models.Messages;
using Warship.Models.Rewards;

namespace DrataVia
{
    public class TopAwardMessageView : TopAwardMessage, IMessageView
    {
        /// <summary>
        /// Показывает DialogWindow с сообщением
        /// За показ награды отвечает RewardListLine
        /// </summary>
        public void ShowDialogWindow()
        {
            var r = this.Reward(App.Backend.PlayerData);
            var rews = new List<IRewardView>();

            //Получаем награды и подгоняем под интерфейс                                    
            if (r.Type == "and")
            {
                // A reward typed "and" is unpacked into its child rewards so the dialog lists each
                // one, and any other reward goes in as a single entry. Every entry is cast with
                // as, so a reward whose class does not implement IRewardView is added as null.
                var andR = r as Common.Models.Reward.AndReward;

                for (int i = 0; i < andR.Rewards.Count; i++)
                {
                    rews.Add(andR.Rewards[i] as IRewardView);
                }
            }
            else
                rews.Add(r as IRewardView);

            //Показываем сообщение
            var desc = string.Format(
                Boot.Localization.Get("top_rating_reward_description"), 
                Prize + 1, 
                "\"" + Boot.Localization.Get("ratings_top_" + this.Top) + "\"");

            // The description shows Prize + 1, so a Prize of 0 reads as place 1, and it wraps the
            // localized name for this.Top in quotes.
            App.UI.DialogWindow.ShowRewardMessage(
                desc, 
                rews, 
                () => 
                    {
                        App.UI.MessageContoller.NextMessage();
                    }
                );
        }
    }
}
