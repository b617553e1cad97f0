using System;

namespace SilverToolSync
{
    /// <summary>
    /// Passage entre les colonnes date / heure séparées des tables et les DateTime.
    /// </summary>
    public static class ConvertTime
    {
        /// <summary>
        /// Heure du jour d'une date, pour une colonne de type time.
        /// </summary>
        public static TimeSpan ConvertDateTime2TimeSpan(DateTime dateHeure)
        {
            return new TimeSpan(dateHeure.Hour, dateHeure.Minute, dateHeure.Second);
        }

        /// <summary>
        /// Jour de date et heure de heure réunis en une seule date.
        /// </summary>
        public static DateTime ConvertString2DateTime(DateTime date, DateTime heure)
        {
            return date.Date + ConvertDateTime2TimeSpan(heure);
        }
    }
}
