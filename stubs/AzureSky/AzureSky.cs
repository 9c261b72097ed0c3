// Stand-in for the Azure[Sky] dynamic sky asset (UnityEngine.AzureSky): the controller keeps its time of day, date and weather profile; nothing is rendered.
using System;
using UnityEngine;

namespace UnityEngine.AzureSky
{
    [Serializable]
    public class AzureSkyTimeOfDayComponent
    {
        public float hour = 6.5f;
        public int day = 1;
        public int month = 1;
        public int year = 2018;

        public void GotoTime(int hours, int minutes)
        {
            hour = hours + minutes / 60f;
        }

        public void GotoDate(int month, int day, int year)
        {
            this.month = month;
            this.day = day;
            this.year = year;
        }

        // x = hours, y = minutes.
        public Vector2 GetTime()
        {
            int hours = (int)hour;
            int minutes = (int)Math.Round((hour - hours) * 60f);
            if (minutes >= 60)
            {
                hours++;
                minutes -= 60;
            }
            return new Vector2(hours, minutes);
        }
    }

    public class AzureSkyController : MonoBehaviour
    {
        public AzureSkyTimeOfDayComponent timeOfDay = new AzureSkyTimeOfDayComponent();
        private int weatherNumber;

        public int GetWeatherNumber()
        {
            return weatherNumber;
        }

        // Switches at once: no blend runs here.
        public void SetNewWeatherProfile(int profile)
        {
            weatherNumber = profile;
        }

        public bool IsBlendingWeathers()
        {
            return false;
        }
    }

    public class AzureSkyFogScattering : MonoBehaviour
    {
    }
}
