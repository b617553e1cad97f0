using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SilverToolSync
{
    /// <summary>
    /// Appels des programmes et des pages web extérieurs à Silvertool-sync.
    /// </summary>
    public static class applExterne
    {
        /// <summary>
        /// Envoie en POST à la page des webservices l'action, les paramètres de la base (paramBDD) et les paramètres
        /// "nom=valeur&amp;nom=valeur" : une valeur va jusqu'au prochain "&amp;nom=", elle peut donc contenir des "&amp;".
        /// Sans réponse de la page, ou sur une réponse d'erreur, l'erreur va au log et false est rendu.
        /// </summary>
        public static bool GetWebServiceDatas(SilverSyncParamBDD paramBDD, string uri, string parametres, string action, ref List<string> messagesLog, bool traitementLongOk, ref string reponse)
        {
            StringBuilder corps = new StringBuilder("action=" + WebUtility.UrlEncode(action));
            corps.Append("&host=" + WebUtility.UrlEncode(string.IsNullOrEmpty(paramBDD.ipServerWS) ? paramBDD.ipServer : paramBDD.ipServerWS));
            corps.Append("&port=" + WebUtility.UrlEncode(string.IsNullOrEmpty(paramBDD.ipServerWS) ? paramBDD.port : paramBDD.portWS));
            corps.Append("&database=" + WebUtility.UrlEncode(paramBDD.databaseName));
            corps.Append("&user=" + WebUtility.UrlEncode(paramBDD.user));
            corps.Append("&password=" + WebUtility.UrlEncode(paramBDD.password));
            foreach (string parametre in Regex.Split(parametres ?? "", @"&(?=[A-Za-z0-9_\-]+=)"))
            {
                int egal = parametre.IndexOf('=');
                if (egal > 0)
                    corps.Append("&" + WebUtility.UrlEncode(parametre.Substring(0, egal)) + "=" + WebUtility.UrlEncode(parametre.Substring(egal + 1)));
            }

            try
            {
                HttpWebRequest requete = (HttpWebRequest)WebRequest.Create(uri);
                requete.Method = "POST";
                requete.ContentType = "application/x-www-form-urlencoded";
                requete.Timeout = traitementLongOk ? Timeout.Infinite : 60000;
                requete.ReadWriteTimeout = requete.Timeout;
                byte[] octets = Encoding.UTF8.GetBytes(corps.ToString());
                using (Stream flux = requete.GetRequestStream())
                    flux.Write(octets, 0, octets.Length);
                using (WebResponse reponseWeb = requete.GetResponse())
                using (StreamReader lecteur = new StreamReader(reponseWeb.GetResponseStream(), Encoding.UTF8))
                    reponse = lecteur.ReadToEnd();
                return true;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                WebException exWeb = ex as WebException;
                if (exWeb != null && exWeb.Response != null)
                    using (StreamReader lecteur = new StreamReader(exWeb.Response.GetResponseStream(), Encoding.UTF8))
                        message += " : " + lecteur.ReadToEnd();

                messagesLog.Add("");
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add(string.Format("!!!! ERREUR !!!! - Webservice {0} - {1}", action, message));
                messagesLog.Add(string.Format("Url : {0}", uri));
                messagesLog.Add("**************************************************************************************************************");
                messagesLog.Add("");
                return false;
            }
        }

        /// <summary>
        /// Lance le programme depuis son dossier; arguments lui est passé comme un seul argument, comme SyncUpgrader l'attend.
        /// </summary>
        public static void ExecApplExterne(string programme, string arguments, bool fenetreCacheeOk)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(programme, "\"" + arguments.Replace("\"", "") + "\"");
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = fenetreCacheeOk;
            startInfo.WorkingDirectory = Path.GetDirectoryName(programme);
            Process.Start(startInfo);
        }
    }
}
