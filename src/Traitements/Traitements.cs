/*
 * Loads a list of processing definitions from sys/pop_config.xml in the executable's directory,
 * once, in the constructor, and answers lookups by label. The constructor reads the entry count
 * from the nbtraitements attribute of the first pop element and sizes the array from it. It then
 * fills the entries in document order. sGetExtension, sGetValidation and sGetType scan every entry
 * and return the matching field, or "*" when no label matches. sGetLibelles returns all labels in
 * file order.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace POP_MCO
{
	public class Traitements
	{
        public struct tTraitement
        {
            public string sLibelle;
            public string sExtension;
            public string sType;
            public string sValidationFilePath;
        };
        /// <summary>
        /// Filled by the constructor with exactly nb_traitements slots; sGetLibelles relies on that
        /// length.
        /// </summary>
        tTraitement[] tTraitements;
        /// <summary>
        /// Stays 0 when no pop element is found, which gives an empty array and makes every lookup
        /// return "*".
        /// </summary>
        int nb_traitements=0;
		public Traitements()
		{
            tTraitements = tConstruitTraitements();
		}

        private tTraitement[] getTraitement()
        {
            return tTraitements;
        }

        public string sGetExtension(string sLibelle)
        {
            string sReturn = "*";
            foreach (POP_MCO.Traitements.tTraitement myTraitement in this.getTraitement())
            {
                // There is no break, so when a label appears twice the last matching entry wins.
                if (myTraitement.sLibelle == sLibelle)
                {
                    sReturn = myTraitement.sExtension;
                }
            }
            return sReturn;
        }

        public string sGetValidation(string sLibelle)
        {
            string sReturn = "*";
            foreach (POP_MCO.Traitements.tTraitement myTraitement in this.getTraitement())
            {
                if (myTraitement.sLibelle == sLibelle)
                {
                    sReturn = myTraitement.sValidationFilePath;
                }
            }
            return sReturn;
        }

        public string sGetType(string sLibelle)
        {
            string sReturn = "*";
            foreach (POP_MCO.Traitements.tTraitement myTraitement in this.getTraitement())
            {
                if (myTraitement.sLibelle == sLibelle)
                {
                    sReturn = myTraitement.sType;
                }
            }
            return sReturn;
        }

        public string[] sGetLibelles()
        {
            // Sized from nb_traitements, which equals the array length built in
            // tConstruitTraitements.
            string[] sReturn = new string[nb_traitements];
            int i = 0;
            foreach (POP_MCO.Traitements.tTraitement myTraitement in this.getTraitement())
            {
                sReturn[i] = myTraitement.sLibelle;
                i++;
            }
            return sReturn;
        }


        private tTraitement[] tConstruitTraitements()
        {
            string sPath = System.Windows.Forms.Application.ExecutablePath.ToString();
            FileInfo myFILE_INFO = new FileInfo(sPath);
            sPath = myFILE_INFO.DirectoryName;
            XmlTextReader oXML_READER = new XmlTextReader(sPath + "/sys/pop_config.xml");
            // A null resolver keeps the reader from fetching external resources such as a
            // referenced DTD.
            oXML_READER.XmlResolver = null;
            int i = 0;
            while (oXML_READER.Read()) 
            {
                // This first loop stops at the first pop element, and the second loop resumes from
                // that same reader position.
                if((oXML_READER.Name == "pop") && (oXML_READER.NodeType == XmlNodeType.Element))
                {
                    // A missing attribute converts to 0, while non-numeric text throws a
                    // FormatException out of the constructor.
                    nb_traitements=System.Convert.ToInt32(oXML_READER.GetAttribute("nbtraitements"));
                    break;
                }
            }
            tTraitement[] tNewTraitements = new tTraitement[nb_traitements];
            while (oXML_READER.Read()) 
            {
                if((oXML_READER.Name == "libelle") && (oXML_READER.NodeType == XmlNodeType.Element))
                {
                    // Moves onto the child text node, whose Value holds the element's text.
                    oXML_READER.Read();
                    tNewTraitements[i].sLibelle = oXML_READER.Value; 
                }
                if((oXML_READER.Name == "extension") && (oXML_READER.NodeType == XmlNodeType.Element))
                {
                    oXML_READER.Read();
                    tNewTraitements[i].sExtension = oXML_READER.Value; 
                }
                if((oXML_READER.Name == "type") && (oXML_READER.NodeType == XmlNodeType.Element))
                {
                    oXML_READER.Read();
                    tNewTraitements[i].sType = oXML_READER.Value; 
                }
                if((oXML_READER.Name == "validation") && (oXML_READER.NodeType == XmlNodeType.Element))
                {
                    oXML_READER.Read();
                    tNewTraitements[i].sValidationFilePath = oXML_READER.Value; 
                    // Only validation advances to the next slot, so each entry must list
                    // validation last. A file with more validation elements than nbtraitements
                    // overruns the array and throws IndexOutOfRangeException.
                    i++;
                }
            }
            oXML_READER.Close();
            return tNewTraitements;
        }

	}
}
