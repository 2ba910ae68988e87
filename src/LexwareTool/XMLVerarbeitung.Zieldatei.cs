/*
 * Der zweite Teil von XMLVerarbeitung: baut aus der transformierten Datei xmldaten.xml die Zeilen
 * der ASCII-Importdatei für LODAS bzw. Lohn und Gehalt. Die Datei hat die Abschnitte [Allgemein],
 * [Satzbeschreibung] (je LODAS-Tabelle bzw. LuG-Feldgruppe eine Zeile, nummeriert von 1 bis
 * anzahlSatzbeschreibungen, die Schlüsselfelder mit der Personalnummer vorn) und [Stammdaten]
 * (je Mitarbeiter und Satzbeschreibung eine Zeile mit den Werten in derselben Reihenfolge).
 * Tabelle bzw. Feldgruppe 0 enthält die Schlüsselfelder.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace LexwareTool
{
    partial class XMLVerarbeitung
    {
        /* erstelleLODASDatei
         *
         * Leere Werte erhalten den defaultwert des LODAS-Feldes; jede Ersetzung wird als Hinweis (Meldung 11) protokolliert.
         *
         * Rückgabewert:
         * die Zeilen der Importdatei, null bei Fehler
         */
        public ArrayList erstelleLODASDatei(int Mandantennummer, int Beraternummer)
        {
            try
            {
                XElement datenXMLTree = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                int anzahlDS = int.Parse(datenXMLTree.Attribute("anzahl_ds").Value);

                foreach (XElement datensatz in datenXMLTree.Elements())
                {
                    XElement bezeichnungLODAS = datensatz.Element("metadaten").Element("bezeichnungLODAS");
                    string strDefaultwert = bezeichnungLODAS.Attribute("defaultwert").Value;
                    if (bezeichnungLODAS.Value == "" || strDefaultwert == "")
                    {
                        continue;
                    }
                    for (int ds = 1; ds <= anzahlDS; ds++)
                    {
                        if (Datentransformation.getWert(datensatz, ds).Trim() == "")
                        {
                            Datentransformation.setzeWert(datensatz, ds, strDefaultwert);
                            logTechnisch.erstelleHinweismeldung(ds, bezeichnungLODAS.Value, "Hinweismeldung: ", "Der Standardwert " + strDefaultwert + " wurde gesetzt", DateTime.Now, "BT", 11);
                        }
                    }
                }

                return erstelleImportdatei(datenXMLTree, "LODAS", "1.0", Beraternummer, Mandantennummer);
            }
            catch (Exception e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDie LODAS-Importdatei konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return null;
            }
        }

        /* erstelleLuGDatei
         *
         * Der Kopf trägt die Schnittstellenversion und den ersten abzurechnenden Monat.
         *
         * Rückgabewert:
         * die Zeilen der Importdatei, null bei Fehler
         */
        public ArrayList erstelleLuGDatei(int Mandantennummer, int Beraternummer, DateTime ersteAbrechnung)
        {
            try
            {
                XElement datenXMLTree = XElement.Load(Globals.strDatenDir + "\\xmldaten.xml");
                return erstelleImportdatei(datenXMLTree, "LuG", ErmittleSchnittstellenversionsnummer("LuG"), Beraternummer, Mandantennummer,
                                           "ErsterAbzurechnenderMonat=" + ersteAbrechnung.ToString("MM/yyyy", CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\tDie LuG-Importdatei konnte nicht erstellt werden.", DateTime.Now, "BT", 3);
                logTechnisch.erstelleHinweismeldung(0, null, "Fehler", "\t\t" + e.StackTrace.Replace("\n", "\n\t\t\t\t\t\t"), DateTime.Now, "T", 2);
                return null;
            }
        }

        // Kopf (mit den Zusatzzeilen am Ende von [Allgemein]), Satzbeschreibungen und Stammdaten; null, wenn keine Satzbeschreibung ermittelt werden konnte
        private ArrayList erstelleImportdatei(XElement datenXMLTree, string strSoftware, string strVersion, int Beraternummer, int Mandantennummer, params string[] kopfZusatz)
        {
            bool blnLODAS = strSoftware == "LODAS";
            string strGruppe = blnLODAS ? "lodasTabelle" : "feldgruppe";
            string strFeld = blnLODAS ? "bezeichnungLODAS" : "bezeichnungLuG";
            int anzahlDS = int.Parse(datenXMLTree.Attribute("anzahl_ds").Value);

            Func<XElement, int> gruppenID = d => int.Parse(d.Element("metadaten").Element(strGruppe).Attribute("id").Value);
            Func<XElement, bool> istFeld = d => d.Element("metadaten").Element(strFeld).Value != "";
            var schluessel = datenXMLTree.Elements().Where(d => gruppenID(d) == 0 && istFeld(d)).ToList();
            var gruppen = datenXMLTree.Elements().Where(d => gruppenID(d) != 0).GroupBy(gruppenID).OrderBy(g => g.Key)
                                      .Select(g => g.ToList()).ToList();
            // die Felder jeder Satzbeschreibung: die Schlüsselfelder, dann die Felder der Tabelle bzw. Feldgruppe
            var satzfelder = gruppen.Select(g => schluessel.Concat(g.Where(istFeld)).ToList()).ToList();

            int anzahl = anzahlSatzbeschreibungen(strSoftware);
            if (anzahl == 0)
            {
                return null;
            }

            ArrayList alZeilen = new ArrayList
            {
                "[Allgemein]",
                "Ziel=" + strSoftware,
                "Version_SST=" + strVersion,
                "BeraterNr=" + Beraternummer,
                "MandantenNr=" + Mandantennummer,
                "Datumsformat=TT/MM/JJJJ",
                "Feldtrennzeichen=;",
                "Zahlenkomma=,"
            };
            alZeilen.AddRange(kopfZusatz);
            alZeilen.Add("[Satzbeschreibung]");
            for (int i = 1; i <= anzahl; i++)
            {
                string strFelder = "";
                foreach (XElement datensatz in satzfelder[i - 1])
                {
                    XElement bezeichnung = datensatz.Element("metadaten").Element(strFeld);
                    if (blnLODAS)
                    {
                        strFelder += bezeichnung.Value + "#psd;";
                    }
                    else
                    {
                        strFelder += (bezeichnung.Attribute("kombifeld").Value != "null" ? bezeichnung.Attribute("kombifeld").Value + "." : "") + bezeichnung.Value + ";";
                    }
                }
                alZeilen.Add(i + ";" + gruppen[i - 1][0].Element("metadaten").Element(strGruppe).Value + ";" + strFelder);
            }

            alZeilen.Add("[Stammdaten]");
            for (int ds = 1; ds <= anzahlDS; ds++)
            {
                for (int i = 1; i <= anzahl; i++)
                {
                    alZeilen.Add(i + ";" + string.Concat(satzfelder[i - 1].Select(d => Datentransformation.getWert(d, ds) + ";")));
                }
            }
            return alZeilen;
        }
    }
}
