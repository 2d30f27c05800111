/*
 * Tracks progress toward one achievement and saves it with PlayerPrefs: the done flag sits under
 * the type's name and the count under that name plus "_count". Each Activate call on an unfinished
 * item adds one to the count and saves it, and reaching MaxCount sets the done flag.
 */
using System;
using UnityEngine;

 public class AchieveItem
    {
        public AchiveType Type;
        public bool isDone;
        public int MaxCount;

        int counter;

        public AchieveItem(AchiveType type)
        {
            Init(type);
        }

        public AchieveItem(AchiveType type, int maxCount)
        {
            Init(type);

            // A finished item skips this, so MaxCount and counter stay 0.
            if (!isDone)
            {
                MaxCount = maxCount;
                counter = PlayerPrefs.GetInt(Type + "_count");
            }
        }

        void Init(AchiveType type)
        {
            Type = type;
            isDone = PlayerPrefsX.GetBool(Type.ToString());
        }

        public void Activate()
        {
            if (isDone)
                return;

            counter++;
            PlayerPrefs.SetInt(Type + "_count", counter);

            // The call that brings the counter to MaxCount marks it done.
            if (counter == MaxCount)
            {
                isDone = true;
                PlayerPrefsX.SetBool(Type.ToString(), true);
            }
        }
        
    }
