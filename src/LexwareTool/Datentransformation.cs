/*
 * Führt die fachlichen Aktionen aus, die XMLVerarbeitung.fachlicheDatentransformation für die
 * transform-Elemente der Datei xmldaten.xml aufruft. Ein Element
 * <transform system id nummer typ [defaultwert]>wert</transform> gilt für die Zielsysteme, die
 * system (durch Komma getrennt) nennt. wert benennt die Gruppe der Datensätze, die an der Aktion
 * teilnehmen (gleiche id und gleicher wert), nummer ordnet sie, und typ sagt, welche gelesen (i)
 * und welche geschrieben (o) werden. Jede Aktion bearbeitet die ganze Gruppe für alle Mitarbeiter;
 * die Werte stehen je Mitarbeiter als inhalt-Element mit dessen datensatzid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace LexwareTool
{
    class Datentransformation
    {
        // Anzahl der Mitarbeiter (datensatzid 1 bis m_iAnzahlDatensaetze)
        private int m_iAnzahlDatensaetze;

        // Zuordnungsgruppen aus zuordnung.xml, die ersetzen verwendet
        private XElement m_xZuordnungsdaten;

        private Logging logTechnisch;

        // Zielsoftware der letzten Prüfung in datensatzRelevant; bestimmt den Feldschlüssel der Meldungen
        private string m_strSoftware;

        // Zahlen stehen in der Exportdatei und in der Importdatei mit Dezimalkomma
        private static readonly CultureInfo deutsch = new CultureInfo("de-DE");

        public Datentransformation(int anzahl_ds, string strZuordnungPfad, Logging logTechnisch)
        {
            this.m_iAnzahlDatensaetze = anzahl_ds;
            this.m_xZuordnungsdaten = XElement.Load(strZuordnungPfad).Element("zuordnungsdaten");
            this.logTechnisch = logTechnisch;
        }

        /// <summary>
        /// prüft, ob der Transformationsschritt für die Zielsoftware gilt
        /// </summary>
        public bool datensatzRelevant(XElement transform, string strSoftware)
        {
            this.m_strSoftware = strSoftware;
            return transform.Attribute("system").Value.Split(',').Contains(strSoftware);
        }

        /// <summary>
        /// prüft, ob der Datensatz Inhalte aus der Exportdatei besitzt
        /// </summary>
        public bool inhalteVorhanden(XElement datensatz)
        {
            return datensatz.Elements("inhalt").Any();
        }

        /// <summary>
        /// verbindet die gelesenen Werte der Gruppe mit einem Leerzeichen (z.B. Vorname und 2. Vorname)
        /// </summary>
        public void konkat(string wert, XElement tree)
        {
            var gruppe = ermittleGruppe(tree, "konkat", wert, null);
            for (int ds = 1; ds <= m_iAnzahlDatensaetze; ds++)
            {
                string strErgebnis = string.Join(" ", eingaben(gruppe).Select(d => getWert(d, ds)).Where(w => w.Trim() != ""));
                foreach (XElement datensatz in ausgaben(gruppe))
                {
                    setzeWert(datensatz, ds, strErgebnis);
                }
            }
        }

        /// <summary>
        /// ersetzt in den geschriebenen Datensätzen der Gruppe die Zeichenfolgen der gleichnamigen
        /// Zuordnungsgruppe (z.B. Datum 01.02.1980 zu 01/02/1980); eine Wiederholung ändert nichts mehr
        /// </summary>
        public void ersetzen(string wert, XElement tree)
        {
            XElement zuordnung = m_xZuordnungsdaten.Elements().First(z => z.Attribute("bezeichnung").Value == wert);
            foreach (XElement datensatz in ausgaben(ermittleGruppe(tree, "ersetzen", wert, null)))
            {
                foreach (XElement inhalt in datensatz.Elements("inhalt"))
                {
                    foreach (XElement eintrag in zuordnung.Elements())
                    {
                        inhalt.Value = inhalt.Value.Replace(eintrag.Element("lexwarebezeichnung").Value, eintrag.Element("datevbezeichnung").Value);
                    }
                }
            }
        }

        /// <summary>
        /// multipliziert die gelesenen Werte der Gruppe ("multipliziere") bzw. zieht vom ersten die
        /// folgenden ab ("subtrahieren"); ein leerer Wert wird durch den defaultwert seines Schrittes ersetzt
        /// </summary>
        public void arithmetischeOperation(string wert, XElement tree, string id, string strSoftware)
        {
            var gruppe = ermittleGruppe(tree, id, wert, strSoftware);
            for (int ds = 1; ds <= m_iAnzahlDatensaetze; ds++)
            {
                decimal? dErgebnis = null;
                foreach (var mitglied in gruppe.Where(m => m.transform.Attribute("typ").Value.Contains("i")))
                {
                    string strWert = getWert(mitglied.datensatz, ds);
                    if (strWert.Trim() == "")
                    {
                        strWert = mitglied.transform.Attribute("defaultwert").Value;
                    }
                    decimal dZahl;
                    if (!decimal.TryParse(strWert, NumberStyles.Number, deutsch, out dZahl))
                    {
                        logTechnisch.erstelleHinweismeldung(ds, bezeichnung(mitglied.datensatz), "Warnmeldung: ",
                            "Der Wert im Feld '" + bezeichnung(mitglied.datensatz) + "' ist keine Zahl. Der Wert für die Gruppe '" + wert + "' wurde nicht berechnet",
                            DateTime.Now, "BT", 12);
                        dErgebnis = null;
                        break;
                    }
                    dErgebnis = dErgebnis == null ? dZahl : (id == "multipliziere" ? dErgebnis * dZahl : dErgebnis - dZahl);
                }
                if (dErgebnis != null)
                {
                    foreach (XElement datensatz in ausgaben(gruppe))
                    {
                        setzeWert(datensatz, ds, dErgebnis.Value.ToString("0.##", deutsch));
                    }
                }
            }
        }

        /// <summary>
        /// teilt den gelesenen Wert am letzten Leerzeichen (z.B. Straße und Hausnummer) auf die beiden
        /// geschriebenen Datensätze auf
        /// </summary>
        public void split(string wert, XElement tree)
        {
            var gruppe = ermittleGruppe(tree, "split", wert, null);
            XElement quelle = eingaben(gruppe).First();
            List<XElement> ziele = ausgaben(gruppe).ToList();
            for (int ds = 1; ds <= m_iAnzahlDatensaetze; ds++)
            {
                string strWert = getWert(quelle, ds).Trim();
                int iPosition = strWert.LastIndexOf(' ');
                if (strWert == "")
                {
                    continue;
                }
                if (iPosition < 0)
                {
                    logTechnisch.erstelleHinweismeldung(ds, bezeichnung(quelle), "Warnmeldung",
                        "Der Wert '" + strWert + "' im Feld '" + bezeichnung(quelle) + "' konnte nicht aufgeteilt werden. Überprüfen Sie das Feld '" + bezeichnung(ziele[1]) + "'",
                        DateTime.Now, "BT", 10);
                    continue;
                }
                setzeWert(ziele[0], ds, strWert.Substring(0, iPosition).Trim());
                setzeWert(ziele[1], ds, strWert.Substring(iPosition + 1));
            }
        }

        /// <summary>
        /// verteilt die Zeichen des gelesenen Wertes der Reihe nach auf die geschriebenen Datensätze
        /// (z.B. Beitragsgruppenschlüssel 1111 auf KV, RV, AV und PV)
        /// </summary>
        public void split_zeichenkette(string wert, XElement tree)
        {
            var gruppe = ermittleGruppe(tree, "split2", wert, null);
            XElement quelle = eingaben(gruppe).First();
            List<XElement> ziele = ausgaben(gruppe).ToList();
            for (int ds = 1; ds <= m_iAnzahlDatensaetze; ds++)
            {
                string strWert = getWert(quelle, ds).Trim();
                if (strWert == "")
                {
                    continue;
                }
                if (strWert.Length != ziele.Count)
                {
                    logTechnisch.erstelleHinweismeldung(ds, bezeichnung(quelle), "Warnmeldung",
                        "Der Wert '" + strWert + "' im Feld '" + bezeichnung(quelle) + "' hat nicht " + ziele.Count + " Zeichen und wurde nicht übernommen",
                        DateTime.Now, "BT", 10);
                    continue;
                }
                for (int i = 0; i < ziele.Count; i++)
                {
                    setzeWert(ziele[i], ds, strWert.Substring(i, 1));
                }
            }
        }

        /// <summary>
        /// füllt die Werte der geschriebenen Datensätze links mit Nullen auf die Länge wert auf
        /// (z.B. Postleitzahl 1067 zu 01067)
        /// </summary>
        public void zeichenAuffuellen(string wert, XElement tree)
        {
            int iLaenge = int.Parse(wert);
            foreach (XElement datensatz in ausgaben(ermittleGruppe(tree, "auffuellen", wert, null)))
            {
                foreach (XElement inhalt in datensatz.Elements("inhalt").Where(i => i.Value.Trim() != ""))
                {
                    if (inhalt.Value.Length > iLaenge)
                    {
                        logTechnisch.erstelleHinweismeldung(int.Parse(inhalt.Attribute("datensatzid").Value), bezeichnung(datensatz), "Warnmeldung",
                            "Der Wert '" + inhalt.Value + "' im Feld '" + bezeichnung(datensatz) + "' ist länger als " + iLaenge + " Zeichen",
                            DateTime.Now, "BT", 10);
                    }
                    inhalt.Value = inhalt.Value.PadLeft(iLaenge, '0');
                }
            }
        }

        /// <summary>
        /// übernimmt in die leeren geschriebenen Datensätze der Stufe wert den ersten nicht leeren
        /// gelesenen Wert (z.B. Ersteintrittsdatum aus dem Eintrittsdatum)
        /// </summary>
        public void transformieren(string wert, XElement tree, string strSoftware)
        {
            var gruppe = ermittleGruppe(tree, "transform", wert, strSoftware);
            for (int ds = 1; ds <= m_iAnzahlDatensaetze; ds++)
            {
                XElement quelle = eingaben(gruppe).FirstOrDefault(d => getWert(d, ds).Trim() != "");
                if (quelle == null)
                {
                    continue;
                }
                foreach (XElement datensatz in ausgaben(gruppe).Where(d => getWert(d, ds).Trim() == ""))
                {
                    setzeWert(datensatz, ds, getWert(quelle, ds));
                    logTechnisch.erstelleHinweismeldung(ds, bezeichnung(datensatz), "Hinweismeldung",
                        "Der Wert für das Feld '" + bezeichnung(datensatz) + "' wurde aus dem Feld '" + bezeichnung(quelle) + "' übernommen",
                        DateTime.Now, "T", 6);
                }
            }
        }

        /// <summary>
        /// setzt in einem Datensatz der Mandantenstammdaten (MPD) für jeden Mitarbeiter ohne Wert den standardwert
        /// </summary>
        public void bereinigeMandantenstammdaten(XElement datensatz)
        {
            string strStandardwert = datensatz.Element("metadaten").Element("bezeichnungLexware").Attribute("standardwert").Value;
            for (int ds = 1; ds <= m_iAnzahlDatensaetze; ds++)
            {
                if (getWert(datensatz, ds).Trim() == "")
                {
                    setzeWert(datensatz, ds, strStandardwert);
                    logTechnisch.erstelleHinweismeldung(ds, feldschluessel(datensatz), "Hinweismeldung: ",
                        "Der Standardwert " + strStandardwert + " wurde gesetzt", DateTime.Now, "BT", 11);
                }
            }
        }

        /// <summary>
        /// liefert den Wert eines Datensatzes für einen Mitarbeiter, "" wenn keiner vorhanden ist
        /// </summary>
        internal static string getWert(XElement datensatz, int iDatensatzID)
        {
            XElement inhalt = findeInhalt(datensatz, iDatensatzID);
            return inhalt == null ? "" : inhalt.Value;
        }

        /// <summary>
        /// schreibt den Wert eines Datensatzes für einen Mitarbeiter, bei Bedarf als neues inhalt-Element
        /// </summary>
        internal static void setzeWert(XElement datensatz, int iDatensatzID, string strWert)
        {
            XElement inhalt = findeInhalt(datensatz, iDatensatzID);
            if (inhalt == null)
            {
                datensatz.Element("metadaten").AddAfterSelf(new XElement("inhalt", new XAttribute("datensatzid", iDatensatzID), strWert));
            }
            else
            {
                inhalt.Value = strWert;
            }
        }

        private static XElement findeInhalt(XElement datensatz, int iDatensatzID)
        {
            return datensatz.Elements("inhalt").FirstOrDefault(i => i.Attribute("datensatzid").Value == iDatensatzID.ToString());
        }

        // die Datensätze, deren transform die id und den wert trägt (mit strSoftware nur die für sie geltenden), nach nummer geordnet
        private List<(XElement datensatz, XElement transform)> ermittleGruppe(XElement tree, string id, string wert, string strSoftware)
        {
            return (from datensatz in tree.Elements()
                    from transform in datensatz.Element("metadaten").Elements("transform")
                    where transform.Attribute("id").Value == id && transform.Value == wert
                          && (strSoftware == null || datensatzRelevant(transform, strSoftware))
                    orderby int.Parse(transform.Attribute("nummer").Value)
                    select (datensatz, transform)).ToList();
        }

        private static IEnumerable<XElement> eingaben(List<(XElement datensatz, XElement transform)> gruppe)
        {
            return gruppe.Where(m => m.transform.Attribute("typ").Value.Contains("i")).Select(m => m.datensatz);
        }

        private static IEnumerable<XElement> ausgaben(List<(XElement datensatz, XElement transform)> gruppe)
        {
            return gruppe.Where(m => m.transform.Attribute("typ").Value.Contains("o")).Select(m => m.datensatz);
        }

        // der Schlüssel, unter dem Logging.getFeldname das Feld der Zielsoftware findet
        private string feldschluessel(XElement datensatz)
        {
            return datensatz.Element("metadaten").Element(m_strSoftware == "LuG" ? "bezeichnungLuG" : "bezeichnungLODAS").Value;
        }

        // die Spalte der Exportdatei, bei berechneten Feldern der Feldschlüssel
        private string bezeichnung(XElement datensatz)
        {
            string strLexware = datensatz.Element("metadaten").Element("bezeichnungLexware").Value;
            return strLexware != "" ? strLexware : feldschluessel(datensatz);
        }
    }
}
