/*
 * Describes one table column: its name and a type string that the constructor splits into a base
 * type, a size and a decimal count; the protected flag always starts false.
 */
using System;

namespace SilverToolSync
{
    public class SilverSyncChamp
    {
        public String                       nomChamp;
        public String                       type;
        public int                          taille = 0;
        public int                          nbDecimales = 0;
        public bool                         champProtegeOk;
        // ==============================================================================
        public SilverSyncChamp(String argNomChamp, String argType)
        {
            nomChamp = argNomChamp;
            int   index = argType.IndexOf("(");
            if (index != -1)
            {
                type = argType.Substring(0, index);
                // Takes the text between the parentheses, so the closing parenthesis must be the
                // last character: "DECIMAL(10,2)" gives type "DECIMAL", taille 10 and nbDecimales
                // 2, while "VARCHAR(50)" gives taille 50 and nbDecimales 0; a type without
                // parentheses keeps taille and nbDecimales at 0.
                String  sousChaine = argType.Substring(index + 1, argType.Length - index - 2);
                index = sousChaine.IndexOf(",");
                if (index != -1)
                {
                    String  valeurString = sousChaine.Substring(0, index);
                    taille = Convert.ToInt32(valeurString);
                    valeurString = sousChaine.Substring(index+1);
                    nbDecimales = Convert.ToInt32(valeurString);
                }
                else
                    taille = Convert.ToInt32(sousChaine);
            }
            else
                type = argType;
            champProtegeOk = false;
        }
    }   
}
