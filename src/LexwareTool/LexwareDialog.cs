/*
 * Provides the Windows Forms dialog that collects the inputs for converting a payroll export file
 * into an import file for the target held in m_strSoftware ("LODAS" or "LuG"), and then runs that
 * conversion. The constructor picks the installed combination from its argument or Globals,
 * creates the plausi checks on the shared log, and arranges the controls for one of three cases.
 * Each input handler validates its field through plausi, stores either the parsed value or a
 * sentinel in an m_ field, and then asks plausi.StartFreigabe about all six inputs together to
 * decide whether Start is enabled. btn_Start_Click hands those fields to a new Datenverarbeitung,
 * whose read, process and write steps must each return "korrekt" before the next one runs. The
 * Logging instance in logTechnisch is closed after every run and again on close, when FormClosed
 * also writes the session's choices back to Globals.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LexwareTool
{
  //Klasse fuer die Dialogverarbeitung
  public class LexwareDialog : Form
  {
    #region Variablen

    /// <summary>
    /// Path of the export file to read. Only btn_LexwareDialog_Click sets it, and after a rejected
    /// or cancelled choice it holds the marker "falsch" instead of a path.
    /// </summary>
    private string m_strLexwaredatei;
    /// <summary>
    /// Path of the import file to write. btn_ImportDialog_Click sets it and resets it to null
    /// whenever that choice is cancelled or rejected.
    /// </summary>
    private string m_strImportdatei;

    /// <summary>
    /// A new instance is built for every start click from the current field values. The values are
    /// passed by value, so a run never sees later edits.
    /// </summary>
    private Datenverarbeitung datenverarbeitung;
    /// <summary>
    /// Validation helper built in the constructor on the open log. Every handler that checks input
    /// or decides the state of btn_Start goes through it, so it must exist before any control event
    /// fires.
    /// </summary>
    private Plausibilitaetspruefung plausi;
    /// <summary>
    /// The field initializer runs before the constructor body, so the log file is already open when
    /// the constructor decides whether to throw. Every run of btn_Start_Click closes it and sets
    /// it to null until the next start, so the handlers that log between runs call it with ?.
    /// </summary>
    private Logging logTechnisch = new Logging(Globals.strLogDir + "\\logdateiTechnisch.txt", Globals.strDatenDir + "\\logdateiBenutzer.txt");

    /// <summary>
    /// Target used by StartFreigabe, the suggested import file name and the run. The code writes
    /// only "LODAS" or "LuG" here, while the constructor's cases use "LUG". FormClosed saves this
    /// value as Globals.strLUGSoftware.
    /// </summary>
    private string m_strSoftware = "LODAS";
    /// <summary>
    /// -1000 marks a missing or invalid number. txt_Beraternummer_TextChanged writes it back
    /// whenever the text fails BeraternummerOK, so StartFreigabe then sees the same value as at
    /// startup.
    /// </summary>
    private int m_intBeraternummer = -1000;
    /// <summary>
    /// Same -1000 sentinel as for the Beraternummer, maintained by txt_Mandantennummer_TextChanged.
    /// </summary>
    private int m_intMandantennummer = -1000;
    /// <summary>
    /// 1 December 9999 marks a missing or invalid first-payroll month. checkDatumErsteAbrechnung
    /// restores this value on every failed check.
    /// </summary>
    private DateTime m_DatumErsteAbrechnung = new DateTime(9999, 12, 1);
    /// <summary>
    /// Last error texts. Each one is written just before it is copied into its red message label.
    /// </summary>
    private string m_strMeldung_Beraternummer;
    private string m_strMeldung_Mandantennummer;
    private string m_strMeldung_DatumErsteAbrechnung;
    private string m_strMeldung_ImportDatei;

    #endregion

    #region Steuerelemente

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label lbl_Ueberschrift;
    private System.Windows.Forms.Label lbl_Software;
    private System.Windows.Forms.Label lbl_SoftwareAuswahl;
    private System.Windows.Forms.RadioButton rb_LuG;
    private System.Windows.Forms.RadioButton rb_LODAS;
    private System.Windows.Forms.Label lblBeraternummer;
    private System.Windows.Forms.TextBox txt_Beraternummer;
    private System.Windows.Forms.TextBox txt_Mandantennummer;
    private System.Windows.Forms.Label lbl_Mandantennummer;
    private System.Windows.Forms.TextBox txt_LexwareDatei;
    private System.Windows.Forms.Label lbl_LexwareDatei;
    private System.Windows.Forms.TextBox txt_DatumErsteAbrechnung;
    private System.Windows.Forms.Label lblDatumErsteAbrechnung;
    private System.Windows.Forms.TextBox txt_Importdatei;
    private System.Windows.Forms.Label lbl_Importdatei;
    private System.Windows.Forms.Button btn_Start;
    private System.Windows.Forms.Button btn_Beenden;
    private System.Windows.Forms.Button btn_Hilfe;
    private System.Windows.Forms.Button btn_ImportDialog;
    private System.Windows.Forms.Button btn_LexwareDialog;
    /// <summary>
    /// The designer gives these red message labels the text "label1", and it stays until a handler
    /// first writes them. AnordnungTextElemente relies on that to tell whether the date has been
    /// checked yet.
    /// </summary>
    private System.Windows.Forms.Label lbl_MeldungBeraternummer;
    private System.Windows.Forms.Label lbl_MeldungMandantennummer;
    private System.Windows.Forms.Label lbl_MeldungLexware;
    private System.Windows.Forms.Label lbl_MeldungDatumErsteAbrechnung;
    private System.Windows.Forms.Label lbl_DatumFormatierung;
    private System.Windows.Forms.Label lbl_MeldungImportDatei;
    private System.Windows.Forms.ProgressBar progressBar;
    private System.Windows.Forms.Label lblProgressBezeichnung;
    private System.Windows.Forms.Label lblVerarbeitungsfehler;
    private System.Windows.Forms.LinkLabel llBenutzerLogdatei;
    /// <summary>
    /// Shares btn_Start's position in every layout. After a successful run Start is hidden and this
    /// button takes its place, so only one of the two is ever visible.
    /// </summary>
    private System.Windows.Forms.Button btnRestart;
    /// <summary>
    /// Error icons, one per input. The handlers show each icon together with the red label under
    /// its field and hide both once the input passes.
    /// </summary>
    private System.Windows.Forms.PictureBox pbBeraternummer;
    private System.Windows.Forms.PictureBox pbMandantennummer;
    private System.Windows.Forms.PictureBox pbDatumersteAbrechnung;
    private System.Windows.Forms.PictureBox pbImport;
    private System.Windows.Forms.PictureBox pbLexware;
    private System.Windows.Forms.Label label1;

    #endregion

    #region Konstruktor - LexwareDialog

    //Methode: LexwareDialog
    //Eingabe: konkrete installierte DATEV-Software (LODAS, LUG oder LUGLODAS);
    //         bei null wird die Angabe aus den globalen Einstellungen verwendet
    //Ausgabe: keine (die erforderlichen Felder werden angepasst)
    public LexwareDialog(string strSoftwareVorgabe)
    {
      //Konstruktor
      string strInstallierteSoftware = "";

      // An explicit argument wins over the configured value and only null falls back to
      // Globals.LohnProg. An empty string argument therefore leads straight to the exception
      // below.
      if (strSoftwareVorgabe != null)
      {
        strInstallierteSoftware = strSoftwareVorgabe;
      }
      else
      {
        strInstallierteSoftware = Globals.LohnProg;
      }

      //Wenn keine DATEV-Softwarebezeichnung vorliegt, dann Abbruch
      if (strInstallierteSoftware == "")
      {
        // The constructor is about to throw, so no form comes into existence and FormClosed never
        // runs for it. The log opened by the field initializer is therefore closed here.
        if (this.logTechnisch != null)
        {
          this.logTechnisch.Close();
          this.logTechnisch = null;
        }

        throw new Exception("Sie haben leider kein DATEV Lohnprogramm auf Ihrem Rechner installiert. Sie benötigen entweder das Programm DATEV Lohn und Gehalt oder LODAS.");
      }

      //globale Variable strInstallierteSoftware belegen
      Globals.strInstallierteSoftware = strInstallierteSoftware;

      // Globals.ProgrammVersionen and plausi both receive the open log, so they are created only
      // after the empty-target check and before any control exists.
      Globals.ProgrammVersionen = new Version(this.logTechnisch);
      this.plausi = new Plausibilitaetspruefung(this.logTechnisch);
      // Called with null here. btn_Start_Click calls it again with the chosen target before each
      // run.
      this.plausi.pruefeLuGVersion(null);

      this.logTechnisch.erstelleHinweismeldung(0, null, "Information", "Die Lug/LODAS Version: "+Globals.strMetaDatei, System.DateTime.Now, "T", 1);

      // Dialogfelder werden auf der Basis der installierten Software angelegt
      switch (strInstallierteSoftware)
      {
        case "LODAS":
          InitializeComponent();
          this.lbl_Software.Text = "LODAS";

          AnordnungTextElemente("LODAS");
          break;

        case "LUG":
          InitializeComponent();
          this.lbl_Software.Text = "Lohn und Gehalt";

          AnordnungTextElemente("LUG");
          // The case label is "LUG", but the target kept in m_strSoftware is "LuG". That spelling
          // is what rb_LuG_CheckedChanged writes and what ends up in the suggested import file
          // name.
          this.m_strSoftware = "LuG"; //global
          break;

        case "LUGLODAS":
          InitializeComponent();
          // Globals.strLUGSoftware is the target saved by the last FormClosed. Only the exact
          // value "LODAS" preselects LODAS; any other value, including an empty one, preselects
          // the other target.
          if (Globals.strLUGSoftware == "LODAS")
          {
            this.lbl_Software.Text = "LODAS";
            // m_strSoftware still has its initial "LODAS" here. The layout therefore hides the
            // date row and places the remaining rows below the selection radio buttons.
            AnordnungTextElemente("LUGLODAS");
          }
          else //default = Lug - auch wenn keine globale Variable ergaenzt wurde
          {
            this.lbl_Software.Text = "Lohn und Gehalt";
            // Checking rb_LuG raises the CheckedChanged handlers, which already need plausi and
            // which write m_strSoftware themselves. The assignment below then fixes the value this
            // branch wants after they have run.
            this.rb_LuG.Checked = true;
            this.m_strSoftware = "LuG"; //global
            AnordnungTextElemente("LUGLODAS");
          }

          break;
      }

      // Defaults are filled in after the layout because assigning text to the boxes raises their
      // TextChanged handlers. Those handlers validate the input and update btn_Start and the error
      // labels.
      this.setzeDefaultWerte();
      // Must follow InitializeComponent, because it appends to the title that InitializeComponent
      // sets.
      this.setzeVersionsnummer();
    }

    #endregion

    #region Methoden

    #region Raeamung - nach DATEV Abhängigkeiten

    // Bereinigung nach LUG,LODAS oder LuG/LODAS
    // Prinzipiell sind alle 3 Dialogfenster vorhanden
    // Je nachdem wird nicht mehr benötigte Elemente auf der Basis
    // der installierten Software (LuG, LODAS, LuG/LODAS) ausgeblendet
    // bzw an entsprechenden Stellen positioniert.

    // Entfall bzw andere Positionierung der Felder in Abhängigkeit der installierten Software
    //Methode: AnordnungTextElemente
    //Eingabe: konkrete DATEV-Produktbezeichung LuG, LODAS oder LuG/LODAS
    //Ausgabe: keine (die erforderlichen Felder werden ein-/ausgeblendet
    //                bzw anders positioniert
    private void AnordnungTextElemente(string strInstallierteSoftware)
    {
      // The parameter names the installed combination, but within "LUGLODAS" the field
      // m_strSoftware decides between the two arrangements, which is why both radio handlers set
      // that field before calling here. Rows are fixed positions 35 pixels apart. Example: with
      // the selection block hidden, "LUG" moves the first input from the designer's y 178 up to
      // 82, and "LODAS" additionally drops the date row, which moves the export row from 227 to
      // 192.
      switch (strInstallierteSoftware)
      {
        case "LUG":

          //Auswahl für LuG/LODAS raus/LuG steht fest
          this.lbl_SoftwareAuswahl.Visible = false;
          this.rb_LODAS.Visible = false;
          this.rb_LuG.Visible = false;

          //Felder nach oben schieben
          this.lblBeraternummer.Location = new System.Drawing.Point(22, 82);
          // Each icon sits at x 150, just left of its text box at 172, and three pixels above its
          // label so that it lines up with the box.
          this.pbBeraternummer.Location = new System.Drawing.Point(150, 79);
          this.txt_Beraternummer.Location = new System.Drawing.Point(172, 79);
          this.lbl_MeldungBeraternummer.Location = new System.Drawing.Point(22, 100);

          this.lbl_Mandantennummer.Location = new System.Drawing.Point(22, 117);
          this.pbMandantennummer.Location = new System.Drawing.Point(150, 114);
          this.txt_Mandantennummer.Location = new System.Drawing.Point(172, 114);
          this.lbl_MeldungMandantennummer.Location = new System.Drawing.Point(22, 135);

          //Datum erste Abrechnung nach oben schieben
          this.lblDatumErsteAbrechnung.Location = new System.Drawing.Point(22, 152);
          this.pbDatumersteAbrechnung.Location = new System.Drawing.Point(150, 149);
          this.txt_DatumErsteAbrechnung.Location = new System.Drawing.Point(172, 149);
          this.lbl_DatumFormatierung.Location = new System.Drawing.Point(340, 152);
          this.lbl_MeldungDatumErsteAbrechnung.Location = new System.Drawing.Point(22, 170);

          //Felder nach oben schieben
          this.lbl_LexwareDatei.Location = new System.Drawing.Point(22, 227);
          this.pbLexware.Location = new System.Drawing.Point(150, 224);
          this.txt_LexwareDatei.Location = new System.Drawing.Point(172, 224);
          this.btn_LexwareDialog.Location = new System.Drawing.Point(500, 223);
          this.lbl_MeldungLexware.Location = new System.Drawing.Point(22, 245);

          this.lbl_Importdatei.Location = new System.Drawing.Point(22, 262);
          this.pbImport.Location = new System.Drawing.Point(150, 259);
          this.txt_Importdatei.Location = new System.Drawing.Point(172, 259);
          this.btn_ImportDialog.Location = new System.Drawing.Point(500, 258);
          this.lbl_MeldungImportDatei.Location = new System.Drawing.Point(22, 280);

          //Buttons etc. nach oben schieben
          this.btnRestart.Location = new System.Drawing.Point(22, 337);
          this.btn_Start.Location = new System.Drawing.Point(22, 337);
          this.btn_Beenden.Location = new System.Drawing.Point(120, 337);
          this.btn_Hilfe.Location = new System.Drawing.Point(451, 337);
          // The progress bar follows 45 pixels below the buttons and its caption 17 below that.
          // The log link and the error label follow in further steps of 20.
          this.progressBar.Location = new System.Drawing.Point(22, 382);
          this.lblProgressBezeichnung.Location = new System.Drawing.Point(22, 399);

          this.llBenutzerLogdatei.Location = new System.Drawing.Point(22, 419);
          this.lblVerarbeitungsfehler.Location = new System.Drawing.Point(22, 439);

          break;

        case "LODAS":

          //Auswahl für LuG/LODAS raus/LODAS steht fest
          this.lbl_SoftwareAuswahl.Visible = false;
          this.rb_LODAS.Visible = false;
          this.rb_LuG.Visible = false;

          //Felder nach oben schieben
          this.lblBeraternummer.Location = new System.Drawing.Point(22, 82);
          this.pbBeraternummer.Location = new System.Drawing.Point(150, 79);
          this.txt_Beraternummer.Location = new System.Drawing.Point(172, 79);
          this.lbl_MeldungBeraternummer.Location = new System.Drawing.Point(22, 100);

          this.lbl_Mandantennummer.Location = new System.Drawing.Point(22, 117);
          this.pbMandantennummer.Location = new System.Drawing.Point(150, 114);
          this.txt_Mandantennummer.Location = new System.Drawing.Point(172, 114);
          this.lbl_MeldungMandantennummer.Location = new System.Drawing.Point(22, 135);

          //LODAS spezifisch deaktivieren
          this.lblDatumErsteAbrechnung.Visible = false;
          this.pbDatumersteAbrechnung.Visible = false;
          this.txt_DatumErsteAbrechnung.Visible = false;
          this.lbl_DatumFormatierung.Visible = false;
          this.lbl_MeldungDatumErsteAbrechnung.Visible = false;

          //Felder nach oben schieben
          this.lbl_LexwareDatei.Location = new System.Drawing.Point(22, 192);
          this.pbLexware.Location = new System.Drawing.Point(150, 189);
          this.txt_LexwareDatei.Location = new System.Drawing.Point(172, 189);
          this.btn_LexwareDialog.Location = new System.Drawing.Point(500, 188);
          this.lbl_MeldungLexware.Location = new System.Drawing.Point(22, 210);

          this.lbl_Importdatei.Location = new System.Drawing.Point(22, 227);
          this.pbImport.Location = new System.Drawing.Point(150, 224);
          this.txt_Importdatei.Location = new System.Drawing.Point(172, 224);
          this.btn_ImportDialog.Location = new System.Drawing.Point(500, 223);
          this.lbl_MeldungImportDatei.Location = new System.Drawing.Point(22, 245);

          //Buttons etc. nach oben schieben
          this.btnRestart.Location = new System.Drawing.Point(22, 302);
          this.btn_Start.Location = new System.Drawing.Point(22, 302);
          this.btn_Beenden.Location = new System.Drawing.Point(120, 302);
          this.btn_Hilfe.Location = new System.Drawing.Point(451, 302);
          this.progressBar.Location = new System.Drawing.Point(22, 347);
          this.lblProgressBezeichnung.Location = new System.Drawing.Point(22, 364);

          this.llBenutzerLogdatei.Location = new System.Drawing.Point(22, 384);
          this.lblVerarbeitungsfehler.Location = new System.Drawing.Point(22, 404);
          break;

        //LUG/LODAS
        case "LUGLODAS":

          //LODAS
          if (m_strSoftware == "LODAS")
          {
            //LODAS spezifisch deaktivieren
            this.txt_DatumErsteAbrechnung.Visible = false;
            this.lbl_DatumFormatierung.Visible = false;
            this.lblDatumErsteAbrechnung.Visible = false;
            this.lbl_MeldungDatumErsteAbrechnung.Visible = false;

            //Buttons nach oben schieben
            this.pbDatumersteAbrechnung.Visible = false;
            this.btn_Beenden.Location = new System.Drawing.Point(120, 398);
            this.btn_Hilfe.Location = new System.Drawing.Point(451, 398);
            this.btn_Start.Location = new System.Drawing.Point(22, 398);
            this.btn_ImportDialog.Location = new System.Drawing.Point(500, 319);
            this.btn_LexwareDialog.Location = new System.Drawing.Point(500, 284);

            this.lbl_Importdatei.Location = new System.Drawing.Point(22, 327);
            this.lbl_LexwareDatei.Location = new System.Drawing.Point(22, 288);
            this.lbl_MeldungImportDatei.Location = new System.Drawing.Point(22, 341);
            this.lbl_MeldungLexware.Location = new System.Drawing.Point(22, 306);

            this.txt_Importdatei.Location = new System.Drawing.Point(172, 320);
            this.txt_LexwareDatei.Location = new System.Drawing.Point(172, 285);


            this.pbImport.Location = new System.Drawing.Point(150, 320);
            this.pbLexware.Location = new System.Drawing.Point(150, 285);

            this.progressBar.Location = new System.Drawing.Point(22, 443);
            this.lblProgressBezeichnung.Location = new System.Drawing.Point(22, 460);

            this.llBenutzerLogdatei.Location = new System.Drawing.Point(22, 480);
            this.lblVerarbeitungsfehler.Location = new System.Drawing.Point(22, 500);

            this.btnRestart.Location = new System.Drawing.Point(22, 398);
          }
          else
          {
            //LUG Datum erste Abrechnung freigeben
            //falls man ueber LODAS-Button wieder zurueckschaltet

            //Felder nach unten schieben
            this.txt_DatumErsteAbrechnung.Visible = true;
            this.lbl_DatumFormatierung.Visible = true;
            this.lblDatumErsteAbrechnung.Visible = true;
            // Once any date check has run, the check is repeated so that the stored date, its
            // error label and btn_Start match the visible text after switching back from LODAS.
            if (lbl_MeldungDatumErsteAbrechnung.Text != null
                && lbl_MeldungDatumErsteAbrechnung.Text != "label1") { //label1 ist der Defaulttext
              checkDatumErsteAbrechnung();
            }


            //Buttons und Felder nach unten schieben
            this.btn_Beenden.Location = new System.Drawing.Point(120, 433);
            this.btn_Hilfe.Location = new System.Drawing.Point(451, 433);
            this.btn_Start.Location = new System.Drawing.Point(22, 433);
            this.btn_ImportDialog.Location = new System.Drawing.Point(500, 354);
            this.btn_LexwareDialog.Location = new System.Drawing.Point(500, 319);

            this.lbl_Importdatei.Location = new System.Drawing.Point(22, 358);
            this.lbl_LexwareDatei.Location = new System.Drawing.Point(22, 323);
            this.lbl_MeldungImportDatei.Location = new System.Drawing.Point(22, 376);
            this.lbl_MeldungLexware.Location = new System.Drawing.Point(22, 341);

            this.txt_Importdatei.Location = new System.Drawing.Point(172, 355);
            this.txt_LexwareDatei.Location = new System.Drawing.Point(172, 320);

            this.pbImport.Location = new System.Drawing.Point(150, 355);
            this.pbLexware.Location = new System.Drawing.Point(150, 320);

            this.progressBar.Location = new System.Drawing.Point(22, 478);
            this.lblProgressBezeichnung.Location = new System.Drawing.Point(22, 495);

            this.llBenutzerLogdatei.Location = new System.Drawing.Point(22, 515);
            this.lblVerarbeitungsfehler.Location = new System.Drawing.Point(22, 535);

            this.btnRestart.Location = new System.Drawing.Point(22, 433);
          }
          break;
      }
    }
        
    // Steuerelemente sperren/entsperren
    private void ElementeSperrenEntsperren()
    {
      // Each control's Enabled state is flipped rather than set, so calls must come in pairs.
      // btn_Start_Click locks once before a run and unlocks once on each failure; after a success
      // the controls stay locked and only chosen buttons are enabled directly. btn_Start is not
      // part of the toggle. Refresh repaints at once because the run that follows blocks this
      // thread.
      this.btn_Beenden.Enabled = !this.btn_Beenden.Enabled;
      this.btn_Hilfe.Enabled = !this.btn_Hilfe.Enabled;
      this.btn_ImportDialog.Enabled = !this.btn_ImportDialog.Enabled;
      this.btn_LexwareDialog.Enabled = !this.btn_LexwareDialog.Enabled;
      this.rb_LODAS.Enabled = !this.rb_LODAS.Enabled;
      this.rb_LuG.Enabled = !this.rb_LuG.Enabled;
      this.txt_Importdatei.Enabled = !this.txt_Importdatei.Enabled;
      this.txt_LexwareDatei.Enabled = !this.txt_LexwareDatei.Enabled;
      this.txt_Mandantennummer.Enabled = !this.txt_Mandantennummer.Enabled;
      this.txt_DatumErsteAbrechnung.Enabled = !this.txt_DatumErsteAbrechnung.Enabled;
      this.txt_Beraternummer.Enabled = !this.txt_Beraternummer.Enabled;
      this.Refresh();
    }

    #endregion

    #region Aktualisierungen - durch Aktionen des Benutzers

        //Methode: rb_LuG_CheckedChanged
        //Eingabe: keine
        //Ausgabe: keine
        //Die Auswahl des Benutzers bestimmt die Zieldatei
        private void rb_LuG_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both when rb_LuG is checked and when it is unchecked. The
            // target moves to LuG only if plausi.pruefeVersion accepts it.
            if (this.plausi.pruefeVersion("LuG"))
            {
                this.m_strSoftware = "LuG";

                this.lbl_Software.Text = "Lohn und Gehalt";
                if (this.txt_DatumErsteAbrechnung.Visible == false)
                {
                    // A hidden date row means the LODAS arrangement is showing, so the rows are
                    // rearranged to bring the date row back.
                    AnordnungTextElemente("LUGLODAS");
                }
                // Every input handler ends with this same call over all six inputs, so the button
                // state reflects the whole form and not just the field that changed.
                if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
                {
                    this.btn_Start.Enabled = true;
                }
                else
                {
                    this.btn_Start.Enabled = false;
                }
                this.logTechnisch?.erstelleHinweismeldung(0, null, "Information", "Die Zielsoftware wurde zu Lohn und Gehalt geändert", System.DateTime.Now, "T",1);
            }
            else
            {
                // In this branch the message appears only while rb_LuG is checked, that is, right
                // after the user selected it. Otherwise the handler resets to LODAS silently.
                if (this.rb_LuG.Checked == true)
                {
                    MessageBox.Show(@"Die Zielsoftware konnte nicht zu Lohn und Gehalt geändert werden. Grund: Die Lohn und Gehalt Version auf dem Rechner ist nicht aktuell", "Versionskonflikt Lohn und Gehalt", MessageBoxButtons.OK);
                    this.logTechnisch?.erstelleHinweismeldung(0, null, "Fehler", "Die Zielsoftware konnte nicht zu Lohn und Gehalt geändert werden. Grund: Die Lohn und Gehalt Version auf dem Rechner ist nicht aktuell", System.DateTime.Now, "T",2);
                }
                // If rb_LODAS was not already checked, this raises rb_LODAS_CheckedChanged, which
                // rearranges the rows and rechecks Start for LODAS.
                this.rb_LODAS.Checked = true;
                this.rb_LuG.Checked = false;
                this.m_strSoftware = "LODAS";
                this.lbl_Software.Text = "LODAS";
            }
        }



        //Methode: rb_LODAS_CheckedChanged
        //Eingabe: keine
        //Ausgabe: keine
        //Die Auswahl des Benutzers bestimmt die Zieldatei
        private void rb_LODAS_CheckedChanged(object sender, EventArgs e)
        {
            // Sets the target without any version check, unlike the LuG handler.
            this.m_strSoftware = "LODAS";
            this.lbl_Software.Text = "LODAS";

            // A visible date row means the LuG arrangement is showing, so the rows are rearranged
            // for LODAS.
            if (this.txt_DatumErsteAbrechnung.Visible == true)
            {
                AnordnungTextElemente("LUGLODAS");
            }
            if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
            {
                this.btn_Start.Enabled = true;
            }
            else
            {
                this.btn_Start.Enabled = false;
            }

            this.logTechnisch?.erstelleHinweismeldung(0, null, "Information", "Die Zielsoftware wurde zu LODAS geändert", System.DateTime.Now,"T",1);
        }

        //Methode: txt_Beraternummer_TextChanged
        //Eingabe: keine
        //Ausgabe: keine
        //Aktualiserung bei Überprüfung Beraternummer
        private void txt_Beraternummer_TextChanged(object sender, EventArgs e)
        {

            // Runs on every keystroke and also on text assigned in code, such as by
            // setzeDefaultWerte. A failing check stores -1000 and disables Start without asking
            // StartFreigabe. The int.Parse below relies on BeraternummerOK having accepted the
            // text. The box's MaxLength of 7 matches the upper limit in the message.
            if (this.plausi.BeraternummerOK(this.txt_Beraternummer.Text) == false)
            {
                this.m_strMeldung_Beraternummer = "Die Beraternummer ist syntaktisch falsch (vier bis sieben Ziffern)";
                this.lbl_MeldungBeraternummer.Text = this.m_strMeldung_Beraternummer;
                this.lbl_MeldungBeraternummer.Visible = true;
                this.pbBeraternummer.Visible = true;
                this.m_intBeraternummer = -1000;
                this.btn_Start.Enabled = false;
            }
            else
            {
                this.m_intBeraternummer = int.Parse(txt_Beraternummer.Text);
                this.lbl_MeldungBeraternummer.Text = "";
                this.lbl_MeldungBeraternummer.Visible = false;
                this.pbBeraternummer.Visible = false;

                if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
                {
                    this.btn_Start.Enabled = true;
                }
                else
                {
                    this.btn_Start.Enabled = false;
                }
            }
        }

        //Methode: txt_Mandantennummer_TextChanged
        //Eingabe: keine
        //Ausgabe: keine
        //Aktualiserung bei Überprüfung Mandantennummer
        private void txt_Mandantennummer_TextChanged(object sender, EventArgs e)
        {
            // Same pattern as the Beraternummer handler. MaxLength 5 matches the five-digit limit
            // in the message, and a rejected text stores -1000 and disables Start.
            if (this.plausi.MandantennummerOK(this.txt_Mandantennummer.Text) == false)
            {
                this.m_strMeldung_Mandantennummer = "Die Mandantennummer ist syntaktisch falsch (maximal fünf Ziffern)";
                this.lbl_MeldungMandantennummer.Text = this.m_strMeldung_Mandantennummer;
                this.lbl_MeldungMandantennummer.Visible = true;
                this.m_intMandantennummer = -1000;
                this.btn_Start.Enabled = false;
                this.pbMandantennummer.Visible = true;
            }
            else
            {
                this.m_intMandantennummer = int.Parse(txt_Mandantennummer.Text);
                this.lbl_MeldungMandantennummer.Text = "";
                this.lbl_MeldungMandantennummer.Visible = false;
                this.pbMandantennummer.Visible = false;

                if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
                {
                    this.btn_Start.Enabled = true;
                }
                else
                {
                    this.btn_Start.Enabled = false;
                }
            }
        }

        //Methode: txt_DatumErsteAbrechnung_TextChanged
        //Eingabe: keine
        //Ausgabe: keine
        //Aktualiserung bei Überprüfung Datum erste Abrechnung
        private void txt_DatumErsteAbrechnung_TextChanged(object sender, EventArgs e)
        {

            int intCheck;

            //Formatierung 07/2016 automatisch bei Eingabe von 072016
            if (this.txt_DatumErsteAbrechnung.Text.Length == 6 && (int.TryParse(this.txt_DatumErsteAbrechnung.Text, out intCheck) == true))
            {
                this.txt_DatumErsteAbrechnung.Text = this.txt_DatumErsteAbrechnung.Text.Substring(0, 2) + "/" + this.txt_DatumErsteAbrechnung.Text.Substring(2, 4);
            }
            // Prüfung
            checkDatumErsteAbrechnung();
        }

        //Methode: btn_LexwareDialog_Click
        //Eingabe: keine
        //Ausgabe: keine
        //Dateimaske für die Lexwaredatei darstellen
        private void btn_LexwareDialog_Click(object sender, EventArgs e)
        {

            String Statusmeldung = null;
            // Opens in the directory saved by FormClosed and offers only .txt files.
            var dialogLexware = new OpenFileDialog
            {
                Title = "Auswahl der LEXWARE-Datei",
                InitialDirectory = Globals.strLexwareverzeichnis,
                Filter = "LEXWARE-Datei (*.txt)|*.txt"
            };

            // Statusmeldung carries the outcome as text: "korrekt" on success, otherwise a message
            // for the user. A cancelled dialog puts the starting directory into the text box and
            // produces its own message.
            if (dialogLexware.ShowDialog() == DialogResult.OK)
            {
                this.txt_LexwareDatei.Text = dialogLexware.FileName;
                this.m_strLexwaredatei = this.txt_LexwareDatei.Text;
                this.logTechnisch?.erstelleHinweismeldung(0, null, "Information", "Die Lexware-Exportdatei wurde erfolgreich ausgewählt", System.DateTime.Now,"T",1);
                // The check also receives m_strImportdatei, which is null while no import file has
                // been chosen.
                Statusmeldung = this.plausi.ExportDateiAuswahl(this.m_strImportdatei, this.m_strLexwaredatei);
            }
            else
            {
                this.txt_LexwareDatei.Text = Globals.strLexwareverzeichnis;
                this.m_strLexwaredatei = this.txt_LexwareDatei.Text;
                Statusmeldung = "Wählen Sie eine Lexware-Exportdatei aus";
            }

            if (Statusmeldung == "korrekt")
            {
                this.lbl_MeldungLexware.Text = "";
                this.lbl_MeldungLexware.Visible = false;
                this.pbLexware.Visible = false;

                if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
                {
                    this.btn_Start.Enabled = true;
                }
                else
                {
                    this.btn_Start.Enabled = false;
                }
            }
            else
            {
                // This particular message means the export file was accepted but no import
                // location is set yet. The error is shown on the import row, the export row's
                // error is cleared, the export path is kept, and btn_Start is left as it was.
                if (Statusmeldung == "Legen Sie einen Speicherort für die Importdatei fest")
                {
                    this.m_strMeldung_ImportDatei = Statusmeldung;
                    this.lbl_MeldungImportDatei.Text = this.m_strMeldung_ImportDatei;
                    this.lbl_MeldungImportDatei.Visible = true;
                    this.pbImport.Visible = true;

                    this.pbLexware.Visible = false;
                    this.lbl_MeldungLexware.Text = "";
                    this.lbl_MeldungLexware.Visible = false;
                }
                else
                {
                    // Any other message rejects the export choice. The error goes on the export
                    // row and Start is disabled, whatever the other fields hold.
                    this.pbLexware.Visible = true;
                    // After a cancelled dialog the text box keeps the directory for FormClosed.
                    if (Statusmeldung != "Wählen Sie eine Lexware-Exportdatei aus")
                    {
                        this.txt_LexwareDatei.Text = "";
                    }
                    this.m_strLexwaredatei = null;
                    this.m_strMeldung_ImportDatei = Statusmeldung;
                    this.lbl_MeldungLexware.Text = Statusmeldung;
                    this.lbl_MeldungLexware.Visible = true;
                    this.m_strLexwaredatei = "falsch";
                    this.btn_Start.Enabled = false;
                }
            }
        }

        //Methode: btn_ImportDialog_Click
        //Eingabe: keine
        //Ausgabe: keine
        //Speicherort für die Importdatei festlegen
        private void btn_ImportDialog_Click(object sender, EventArgs e)
        {
            String Statusmeldung = "";
            // CheckFileExists false lets the user name a file that does not exist yet, since this
            // file is to be written.
            var dialogImportdatei = new SaveFileDialog
            {
                CheckFileExists = false,
                Title = "Speicherort für die " + this.m_strSoftware + " Importdatei festlegen",
                InitialDirectory = Globals.strImportverzeichnis
            };

            // The suggested name is Beraternummer_Mandantennummer_target.txt, with 0 for each
            // empty box. For example, "1234567" and "12" with target LuG give
            // "1234567_12_LuG.txt", and two empty boxes with LODAS give "0_0_LODAS.txt". The raw
            // box text is used, so an invalid number still ends up in the name.
            if (this.txt_Beraternummer.Text == "")
            {
                dialogImportdatei.FileName = "0_";
            }
            else
            {
                dialogImportdatei.FileName = this.txt_Beraternummer.Text + "_";
            }
            if (this.txt_Mandantennummer.Text == "")
            {
                dialogImportdatei.FileName = dialogImportdatei.FileName + "0_" + this.m_strSoftware + ".txt";
            }
            else
            {
                dialogImportdatei.FileName = dialogImportdatei.FileName + this.txt_Mandantennummer.Text + "_" + this.m_strSoftware + ".txt";
            }
            dialogImportdatei.Filter = this.m_strSoftware + "-Importdatei (*.txt)|*.txt";
            if (dialogImportdatei.ShowDialog() == DialogResult.OK)
            {
                this.logTechnisch?.erstelleHinweismeldung(0, null, "Information", "Die Importsoftwaredatei wurde erfolgreich ausgewählt", System.DateTime.Now,"T",1);

                this.txt_Importdatei.Text = dialogImportdatei.FileName;
                this.m_strImportdatei = this.txt_Importdatei.Text;
                // The check also receives the export path, which may be null or "falsch" after a
                // rejected export choice.
                Statusmeldung = this.plausi.ImportDateiAuswahl(this.m_strImportdatei, this.m_strLexwaredatei);
            }
            else
            {
                Statusmeldung = "Legen Sie einen Speicherort für die Importdatei fest";
            }
            if (Statusmeldung == "korrekt")
            {
                this.lbl_MeldungImportDatei.Text = "";
                this.lbl_MeldungImportDatei.Visible = false;
                this.pbImport.Visible = false;

                if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
                {
                    this.btn_Start.Enabled = true;
                }
                else
                {
                    this.btn_Start.Enabled = false;
                }
            }
            else
            {
                // A cancel or rejection clears both the text box and the field. Unlike the export
                // row, no path survives for FormClosed, so the saved import folder becomes empty.
                this.txt_Importdatei.Text = "";
                this.m_strImportdatei = null;
                this.m_strMeldung_ImportDatei = Statusmeldung;
                this.lbl_MeldungImportDatei.Text = this.m_strMeldung_ImportDatei;
                this.lbl_MeldungImportDatei.Visible = true;
                this.pbImport.Visible = true;
                this.m_strImportdatei = null;
                this.btn_Start.Enabled = false;
            }
        }

        //Methode: btn_Start_Click
        //Eingabe: keine
        //Ausgabe: keine
        //bei Anklicken des Buttons "Start" erfolgt die automatische Übernahme
        //gemäß der DATEV-Spezifikationen --> Datenverarbeitung
        private void btn_Start_Click(object sender, EventArgs e)
        {

            // Repeats the version check with the actual target, where the constructor passed null.
            plausi.pruefeLuGVersion(m_strSoftware);

            // Logdatei wird fuer den Import der Daten gebraucht
            // Deshalb - Init
            if (this.logTechnisch == null)
            {
                this.logTechnisch = new Logging(Globals.strLogDir + "\\logdateiTechnisch.txt", Globals.strDatenDir + "\\logdateiBenutzer.txt");
            }
            this.logTechnisch.setSoftware(m_strSoftware);
            this.logTechnisch.erstelleDatensatzFeldbezeichnungZuordnung();

            #region Abarbeitung

            // Gives the Datenverarbeitung steps a fixed range of 0 to 1000. They receive the bar
            // and its caption label and advance them themselves.
            this.progressBar.Maximum = 1000;
            this.progressBar.Step = 1;
            this.progressBar.Visible = true;
            this.lblProgressBezeichnung.Visible = true;
            this.Refresh();

            // All inputs are passed as they stand now. The controls are locked right afterwards so
            // nothing changes while the steps run synchronously on this thread.
            this.datenverarbeitung = new Datenverarbeitung(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer, this.logTechnisch);
            this.ElementeSperrenEntsperren();
            lblVerarbeitungsfehler.Visible = false;

            // The three steps run in order and each must return "korrekt". The first other result
            // is shown as the error text; then the controls are unlocked, the log entry is
            // written, and the log is closed and set to null, which ends the click.
            string Statusmeldung = this.datenverarbeitung.DatenEinlesen(this.progressBar, this.lblProgressBezeichnung);
            if (Statusmeldung == "korrekt")
            {
                lblVerarbeitungsfehler.Visible = false;
                Statusmeldung = this.datenverarbeitung.DatenVerarbeiten(this.progressBar, this.lblProgressBezeichnung);
                if (Statusmeldung == "korrekt")
                {
                    lblVerarbeitungsfehler.Visible = false;
                    Statusmeldung = this.datenverarbeitung.DatenSchreiben(this.progressBar, this.lblProgressBezeichnung);
                    if (Statusmeldung == "korrekt")
                    {
                        // On success the controls stay locked. Start is hidden and Neustart takes
                        // its place, so a new conversion goes through the restart path. Beenden
                        // and Hilfe are enabled directly because the locking toggle left them
                        // disabled.
                        this.llBenutzerLogdatei.Text = "Die Logdatei mit Informationen und Warnhinweisen";
                        this.llBenutzerLogdatei.Visible = true;
                        this.btn_Start.Enabled = false;
                        this.btn_Start.Visible = false;
                        this.btn_Beenden.Enabled = true;
                        this.btnRestart.Visible = true;
                        this.btnRestart.Enabled = true;
                        this.btn_Hilfe.Enabled = true;
                        // On every outcome schreibeLogEintrag comes before Close, and the field is
                        // cleared so that the handlers' ?. calls skip logging until the next
                        // start.
                        this.logTechnisch.schreibeLogEintrag();
                        this.logTechnisch.Close();
                        this.logTechnisch = null;
                    }
                    else
                    {
                        MessageBox.Show(Statusmeldung, "Fehler bei der Erstellung der Importdatei", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.ElementeSperrenEntsperren();
                        this.logTechnisch.schreibeLogEintrag();
                        this.logTechnisch.Close();
                        this.logTechnisch = null;
                        return;
                    }
                }
                else
                {
                    MessageBox.Show(Statusmeldung, "Fehler bei der Verarbeitung der Daten", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.ElementeSperrenEntsperren();
                    this.logTechnisch.schreibeLogEintrag();
                    this.logTechnisch.Close();
                    this.logTechnisch = null;
                    return;
                }
            }
            else
            {
                MessageBox.Show(Statusmeldung, "Fehler beim Einlesen der Daten", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.ElementeSperrenEntsperren();
                this.logTechnisch.schreibeLogEintrag();
                this.logTechnisch.Close();
                this.logTechnisch = null;
                return;
            }

            #endregion
        }


        //Methode: btn_Hilfe_Click
        //Eingabe: keine
        //Ausgabe: keine
        //Bei Anklicken des Buttons "Hilfe" wird die Hilfedatei geöffnet
        private void btn_Hilfe_Click(object sender, EventArgs e)
        {
            // The help file is looked up in Globals.strProgramDir and opened at its table of
            // contents.
            Help.ShowHelp(this, Globals.strProgramDir + "\\LEX.chm", HelpNavigator.TableOfContents);
        }

        //Methode: btn_Beenden_Click
        //Eingabe: keine
        //Ausgabe: keine
        //Beenden des Programmes
        private void btn_Beenden_Click(object sender, EventArgs e)
        {
            // Close raises FormClosed, which saves the settings. The designer also makes this
            // button the CancelButton, so Esc takes the same path.
            Close();
        }



        //Methode: llBenutzerLogdatei_LinkClicked
        //Eingabe: keine
        //Ausgabe: keine (externes Programm wird aufgerufen)
        //Link auf die Logdatei - aufgerufen durch den Benutzer
        private void llBenutzerLogdatei_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Hands the user log path in Globals.strDatenDir to Process.Start. The link
                // becomes visible only after a successful run. A Win32Exception from the start is
                // caught and reported in the error label instead.
                Process.Start(Globals.strDatenDir + "\\logdateiBenutzer.txt");
            }
            catch(Win32Exception)
            {
                this.lblVerarbeitungsfehler.Visible = true;
                this.lblVerarbeitungsfehler.Text = "Die Logdatei konnte nicht geöffnet werden";
            }
        }

        //Methode: btnRestart_Click
        //Eingabe: keine
        //Ausgabe: keine (internes Programm LexwareDialog wird neugestartet
        //Steuerungsparameter boRestart auf "TRUE" setzen, Close-Ereignis führt GUI-unabhängige
        //Neuinitialisierung des Programmes aus MAIN aus
        private void btnRestart_Click(object sender, EventArgs e)
        {
            //Neustart der Anwendung bzw des Programmes vom Control aus
            Globals.boRestart = true;
            // Close raises FormClosed just as Beenden does, so the settings of this session are
            // saved in both cases.
            Close();
        }

        //backcolor of textbox 
        private void txt_Beraternummer_OnFocus(object sender, EventArgs e)
        {
            // FromArgb(255, 255, 255) is the same colour as the Color.White used by the matching
            // leave handler.
            this.txt_Beraternummer.BackColor = Color.FromArgb(255, 255, 255);
        }

        //backcolor of textbox 
        private void txt_Mandantennummer_OnFocus(object sender, EventArgs e)
        {
            this.txt_Mandantennummer.BackColor = Color.FromArgb(255, 255, 255);
        }

        //backcolor of textbox 
        private void txt_DatumErsteAbrechnung_OnFocus(object sender, EventArgs e)
        {
            this.txt_DatumErsteAbrechnung.BackColor = Color.FromArgb(255, 255, 255);
	}

	private void txt_LexwareDialog_OnFocus(object sender, EventArgs e)
	{
	}

	// backcolor of textbox 
	private void txt_ImportDialog_OnFocus(object sender, EventArgs e)
	{
	    // The read-only path boxes use 240, 240, 240, the form's own BackColor, on both enter and
	    // leave.
	    this.txt_Importdatei.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
	}

	// backcolor of textbox 
	private void txt_Beraternummer_OnLeave(object sender, EventArgs e)
	{
	    this.txt_Beraternummer.BackColor = Color.White;

	}

	// backcolor of textbox 
	private void txt_Mandantennummer_OnLeave(object sender, EventArgs e)
	{
	    this.txt_Mandantennummer.BackColor = Color.White;
	}

	// backcolor of textbox 
	private void txt_DatumErsteAbrechnung_OnLeave(object sender, EventArgs e)
	{
	    this.txt_DatumErsteAbrechnung.BackColor = Color.White;
	}

	// backcolor of textbox 
	private void txt_LexwareDialog_OnLeave(object sender, EventArgs e)
	{
		this.txt_LexwareDatei.BackColor = Color.FromArgb(240, 240, 240);
	}

	// backcolor of textbox 
	private void txt_ImportDialog_OnLeave(object sender, EventArgs e)
	{
	    this.txt_Importdatei.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
	}

    private void lineShape1_Click(object sender, EventArgs e)
    {
    }

	//Methode: checkDatumErsteAbrechnung()
	//Eingabe: keine
	//Ausgabe: keine
	//Aktualiserung bei Überprüfung Datum erste Abrechnung
	private void checkDatumErsteAbrechnung()
	{
	    // Shared by the date box's TextChanged handler and AnordnungTextElemente.
	    // DatumErsteAbrechnungOK returns "Format korrekt" or an error text, which is shown as it
	    // is.
	    string strErgebnis = plausi.DatumErsteAbrechnungOK(txt_DatumErsteAbrechnung.Text);
	    if (strErgebnis != "Format korrekt")
	    {
	        this.m_strMeldung_DatumErsteAbrechnung = strErgebnis;
	        this.lbl_MeldungDatumErsteAbrechnung.Text = this.m_strMeldung_DatumErsteAbrechnung;
	        this.lbl_MeldungDatumErsteAbrechnung.Visible = true;
	        // On failure the sentinel comes back and Start is disabled directly, without
	        // StartFreigabe.
	        this.m_DatumErsteAbrechnung = new DateTime(9999, 12, 1);
	        this.btn_Start.Enabled = false;
	        this.pbDatumersteAbrechnung.Visible = true;
	    }
	    else
	    {
	        // Jahr als int
	        int year = Int32.Parse(this.txt_DatumErsteAbrechnung.Text.Substring(3, 4));

	        int month = Int32.Parse(this.txt_DatumErsteAbrechnung.Text.Substring(0, 2));

	        // Example: an accepted "07/2016" gives year 2016 from characters 3 to 6 and month 7
	        // from the first two, stored as the first day of July 2016.
	        this.m_DatumErsteAbrechnung = new DateTime(year, month, 1);
	        this.lbl_MeldungDatumErsteAbrechnung.Text = "";
	        this.lbl_MeldungDatumErsteAbrechnung.Visible = false;
	        this.pbDatumersteAbrechnung.Visible = false;

	        if (this.plausi.StartFreigabe(this.m_strSoftware, this.m_DatumErsteAbrechnung, this.m_strLexwaredatei, this.m_strImportdatei, this.m_intMandantennummer, this.m_intBeraternummer))
	        {
	            this.btn_Start.Enabled = true;
	        }
	        else
	        {
	            this.btn_Start.Enabled = false;
	        }
	    }
	}

        //Methode: VersionNummer
        //Eingabe: keine
        //Ausgabe: keine
        //Versionsnummer (nach Konfiguration) im Titel setzen
        private void setzeVersionsnummer()
        {
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            // Only the first three characters of FileVersion are kept. A file version with
            // single-digit major and minor parts therefore contributes just those two and their
            // dot, appended after the designer title.
            Text = Text + fileVersion.FileVersion.Substring(0,3);
        }


        //Methode: setzeDefaultWerte
        //Eingabe: keine
        //Ausgabe: keine
        //setzen der Default-Werte aus dem ini-File
        private void setzeDefaultWerte()
        {
            // The saved default comes from FormClosed, which keeps only text that passed
            // BeraternummerOK, and an empty default skips this branch. Assigning the text also
            // raises txt_Beraternummer_TextChanged, which validates it and updates btn_Start.
            if (Globals.strDefaultBeraternummer != "")
            {
                this.txt_Beraternummer.Text = Globals.strDefaultBeraternummer;
                this.m_intBeraternummer = int.Parse(this.txt_Beraternummer.Text);
            }
            // FormClosed saves an empty date when the target was LODAS, so a date default exists
            // only after a session with the other target. Setting the text here also runs the date
            // check through TextChanged.
            if (Globals.strErstabrechnung != "")
            {
                this.txt_DatumErsteAbrechnung.Text = Globals.strErstabrechnung;
                // The stored text has the form MM/JJJJ: characters 3 to 6 hold the year, the first
                // two the month.
                int year = int.Parse(this.txt_DatumErsteAbrechnung.Text.Substring(3, 4));
                int month = int.Parse(this.txt_DatumErsteAbrechnung.Text.Substring(0, 2));
                this.m_DatumErsteAbrechnung = new DateTime(year, month, 1);
            }
        }

        //Methode: LexwareDialog_FormClosed
        //Eingabe: keine
        //Ausgabe: keine
        //Einstellungen sichern und Logdatei schliessen
        private void LexwareDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, whether from Beenden, Esc, the window's close box or Neustart.
            // It copies the session's choices into Globals and then saves them.
            Globals.strLUGSoftware = this.m_strSoftware;

            // An invalid Beraternummer is not kept, and an empty one clears the saved default.
            if (this.plausi.BeraternummerOK(this.txt_Beraternummer.Text))
            {
                if (this.txt_Beraternummer.Text != "")
                {
                    Globals.strDefaultBeraternummer = this.txt_Beraternummer.Text;
                }
                else
                {
                    Globals.strDefaultBeraternummer = "";
                }
            }
            else
            {
                Globals.strDefaultBeraternummer = "";
            }

            // The date is saved only when the target is not LODAS and only when the text passes
            // the same format check as during input.
            if (this.m_strSoftware == "LODAS")
            {
                Globals.strErstabrechnung = "";
            }
            else if (this.plausi.DatumErsteAbrechnungOK(this.txt_DatumErsteAbrechnung.Text) == "Format korrekt")
            {
                Globals.strErstabrechnung = this.txt_DatumErsteAbrechnung.Text;
            }
            else
            {
                Globals.strErstabrechnung = "";
            }

            // A path ending in ".txt" is a chosen file, so its folder is saved; for example, a
            // chosen file folder\data.txt saves folder. Anything else, such as the directory left
            // in the box after a cancelled export dialog, is saved whole.
            if (this.txt_LexwareDatei.Text != "")
            {
                FileInfo lwfi = new FileInfo(this.txt_LexwareDatei.Text);
                if (lwfi.FullName.EndsWith(".txt"))
                {
                    Globals.strLexwareverzeichnis = lwfi.Directory.FullName;
                }
                else
                {
                    Globals.strLexwareverzeichnis = lwfi.FullName;
                }
            }
            else
            {
                Globals.strLexwareverzeichnis = "";
            }

            // Same rule for the import path. A cancelled or rejected import choice leaves the box
            // empty, which clears the saved folder.
            if (this.txt_Importdatei.Text != "")
            {
                FileInfo imfi = new FileInfo(this.txt_Importdatei.Text);
                if (imfi.FullName.EndsWith(".txt"))
                {
                    Globals.strImportverzeichnis = imfi.Directory.FullName;
                }
                else
                {
                    Globals.strImportverzeichnis = imfi.FullName;
                }
            }
            else
            {
                Globals.strImportverzeichnis = "";
            }

            // Written only after all the Globals fields above have been updated.
            Globals.speichereEinstellungen();

            // After a run the log is already closed and null. Otherwise the log opened at
            // construction is closed here.
            if (this.logTechnisch != null)
            {
                this.logTechnisch.Close();
                this.logTechnisch = null;
            }
        }



        //Methode: LexwareDialog_FormClosing
        //Eingabe: keine
        //Ausgabe: keine
        private void LexwareDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

    #endregion

    #endregion

    #region Designer

    /// <summary>
    /// components is disposed only when disposing is true, that is, from Dispose() and not from a
    /// finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds every control at the positions of the LuG arrangement with the radio buttons;
    /// AnordnungTextElemente later moves them. rb_LODAS is checked before its CheckedChanged
    /// handler is attached, so no handler runs during setup. Start begins disabled and Neustart
    /// hidden and disabled. The path boxes are read-only, so only the file dialogs fill them.
    /// MaxLength limits typing to 7, 5 and 7 characters for Beraternummer, Mandantennummer and
    /// date. CancelButton links Esc to Beenden. The message labels start as "label1" and hidden.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LexwareDialog));
      this.lbl_Ueberschrift = new System.Windows.Forms.Label();
      this.lbl_Software = new System.Windows.Forms.Label();
      this.lbl_SoftwareAuswahl = new System.Windows.Forms.Label();
      this.rb_LuG = new System.Windows.Forms.RadioButton();
      this.rb_LODAS = new System.Windows.Forms.RadioButton();
      this.lblBeraternummer = new System.Windows.Forms.Label();
      this.txt_Beraternummer = new System.Windows.Forms.TextBox();
      this.txt_Mandantennummer = new System.Windows.Forms.TextBox();
      this.lbl_Mandantennummer = new System.Windows.Forms.Label();
      this.txt_LexwareDatei = new System.Windows.Forms.TextBox();
      this.lbl_LexwareDatei = new System.Windows.Forms.Label();
      this.txt_DatumErsteAbrechnung = new System.Windows.Forms.TextBox();
      this.lblDatumErsteAbrechnung = new System.Windows.Forms.Label();
      this.txt_Importdatei = new System.Windows.Forms.TextBox();
      this.lbl_Importdatei = new System.Windows.Forms.Label();
      this.btn_Start = new System.Windows.Forms.Button();
      this.btn_Beenden = new System.Windows.Forms.Button();
      this.btn_Hilfe = new System.Windows.Forms.Button();
      this.btn_ImportDialog = new System.Windows.Forms.Button();
      this.btn_LexwareDialog = new System.Windows.Forms.Button();
      this.lbl_MeldungBeraternummer = new System.Windows.Forms.Label();
      this.lbl_MeldungMandantennummer = new System.Windows.Forms.Label();
      this.lbl_MeldungLexware = new System.Windows.Forms.Label();
      this.lbl_MeldungDatumErsteAbrechnung = new System.Windows.Forms.Label();
      this.lbl_DatumFormatierung = new System.Windows.Forms.Label();
      this.lbl_MeldungImportDatei = new System.Windows.Forms.Label();
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.lblProgressBezeichnung = new System.Windows.Forms.Label();
      this.lblVerarbeitungsfehler = new System.Windows.Forms.Label();
      this.llBenutzerLogdatei = new System.Windows.Forms.LinkLabel();
      this.btnRestart = new System.Windows.Forms.Button();
      this.pbBeraternummer = new System.Windows.Forms.PictureBox();
      this.pbMandantennummer = new System.Windows.Forms.PictureBox();
      this.pbDatumersteAbrechnung = new System.Windows.Forms.PictureBox();
      this.pbImport = new System.Windows.Forms.PictureBox();
      this.pbLexware = new System.Windows.Forms.PictureBox();
      this.label1 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pbBeraternummer)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbMandantennummer)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbDatumersteAbrechnung)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbImport)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbLexware)).BeginInit();
      this.SuspendLayout();
      // 
      // lbl_Ueberschrift
      // 
      this.lbl_Ueberschrift.AutoSize = true;
      this.lbl_Ueberschrift.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
      this.lbl_Ueberschrift.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_Ueberschrift.Location = new System.Drawing.Point(19, 22);
      this.lbl_Ueberschrift.Name = "lbl_Ueberschrift";
      this.lbl_Ueberschrift.Size = new System.Drawing.Size(267, 18);
      this.lbl_Ueberschrift.TabIndex = 0;
      this.lbl_Ueberschrift.Text = "Stammdatenimport von Lexware in";
      // 
      // lbl_Software
      // 
      this.lbl_Software.AutoSize = true;
      this.lbl_Software.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
      this.lbl_Software.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_Software.Location = new System.Drawing.Point(286, 22);
      this.lbl_Software.Name = "lbl_Software";
      this.lbl_Software.Size = new System.Drawing.Size(52, 18);
      this.lbl_Software.TabIndex = 1;
      this.lbl_Software.Text = "label1";
      // 
      // lbl_SoftwareAuswahl
      // 
      this.lbl_SoftwareAuswahl.AutoSize = true;
      this.lbl_SoftwareAuswahl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
      this.lbl_SoftwareAuswahl.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_SoftwareAuswahl.Location = new System.Drawing.Point(22, 82);
      this.lbl_SoftwareAuswahl.Name = "lbl_SoftwareAuswahl";
      this.lbl_SoftwareAuswahl.Size = new System.Drawing.Size(480, 13);
      this.lbl_SoftwareAuswahl.TabIndex = 3;
      this.lbl_SoftwareAuswahl.Text = "Für welches Lohnabrechnungsprogramm soll die Lexware-Datei eingelesen werden?";
      // 
      // rb_LuG
      // 
      this.rb_LuG.AutoSize = true;
      this.rb_LuG.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.rb_LuG.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.rb_LuG.Location = new System.Drawing.Point(22, 117);
      this.rb_LuG.Name = "rb_LuG";
      this.rb_LuG.Size = new System.Drawing.Size(104, 17);
      this.rb_LuG.TabIndex = 4;
      this.rb_LuG.Text = "Lohn und Gehalt";
      this.rb_LuG.UseVisualStyleBackColor = true;
      this.rb_LuG.CheckedChanged += new System.EventHandler(this.rb_LuG_CheckedChanged);
      // 
      // rb_LODAS
      // 
      this.rb_LODAS.AutoSize = true;
      this.rb_LODAS.Checked = true;
      this.rb_LODAS.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.rb_LODAS.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.rb_LODAS.Location = new System.Drawing.Point(470, 117);
      this.rb_LODAS.Name = "rb_LODAS";
      this.rb_LODAS.Size = new System.Drawing.Size(61, 17);
      this.rb_LODAS.TabIndex = 5;
      this.rb_LODAS.TabStop = true;
      this.rb_LODAS.Text = "LODAS";
      this.rb_LODAS.UseVisualStyleBackColor = true;
      this.rb_LODAS.CheckedChanged += new System.EventHandler(this.rb_LODAS_CheckedChanged);
      // 
      // lblBeraternummer
      // 
      this.lblBeraternummer.AutoSize = true;
      this.lblBeraternummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lblBeraternummer.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lblBeraternummer.Location = new System.Drawing.Point(22, 178);
      this.lblBeraternummer.Name = "lblBeraternummer";
      this.lblBeraternummer.Size = new System.Drawing.Size(81, 13);
      this.lblBeraternummer.TabIndex = 6;
      this.lblBeraternummer.Text = "Beraternummer:";
      // 
      // txt_Beraternummer
      // 
      this.txt_Beraternummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.txt_Beraternummer.Location = new System.Drawing.Point(172, 175);
      this.txt_Beraternummer.MaxLength = 7;
      this.txt_Beraternummer.Name = "txt_Beraternummer";
      this.txt_Beraternummer.Size = new System.Drawing.Size(162, 20);
      this.txt_Beraternummer.TabIndex = 7;
      this.txt_Beraternummer.TextChanged += new System.EventHandler(this.txt_Beraternummer_TextChanged);
      this.txt_Beraternummer.Enter += new System.EventHandler(this.txt_Beraternummer_OnFocus);
      this.txt_Beraternummer.Leave += new System.EventHandler(this.txt_Beraternummer_OnLeave);
      // 
      // txt_Mandantennummer
      // 
      this.txt_Mandantennummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.txt_Mandantennummer.Location = new System.Drawing.Point(172, 210);
      this.txt_Mandantennummer.MaxLength = 5;
      this.txt_Mandantennummer.Name = "txt_Mandantennummer";
      this.txt_Mandantennummer.Size = new System.Drawing.Size(162, 20);
      this.txt_Mandantennummer.TabIndex = 9;
      this.txt_Mandantennummer.TextChanged += new System.EventHandler(this.txt_Mandantennummer_TextChanged);
      this.txt_Mandantennummer.Enter += new System.EventHandler(this.txt_Mandantennummer_OnFocus);
      this.txt_Mandantennummer.Leave += new System.EventHandler(this.txt_Mandantennummer_OnLeave);
      // 
      // lbl_Mandantennummer
      // 
      this.lbl_Mandantennummer.AutoSize = true;
      this.lbl_Mandantennummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_Mandantennummer.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_Mandantennummer.Location = new System.Drawing.Point(22, 213);
      this.lbl_Mandantennummer.Name = "lbl_Mandantennummer";
      this.lbl_Mandantennummer.Size = new System.Drawing.Size(101, 13);
      this.lbl_Mandantennummer.TabIndex = 8;
      this.lbl_Mandantennummer.Text = "Mandantennummer:";
      // 
      // txt_LexwareDatei
      // 
      this.txt_LexwareDatei.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.txt_LexwareDatei.Location = new System.Drawing.Point(172, 320);
      this.txt_LexwareDatei.Name = "txt_LexwareDatei";
      this.txt_LexwareDatei.ReadOnly = true;
      this.txt_LexwareDatei.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.txt_LexwareDatei.Size = new System.Drawing.Size(320, 20);
      this.txt_LexwareDatei.TabIndex = 13;
      this.txt_LexwareDatei.Enter += new System.EventHandler(this.txt_LexwareDialog_OnFocus);
      this.txt_LexwareDatei.Leave += new System.EventHandler(this.txt_LexwareDialog_OnLeave);
      // 
      // lbl_LexwareDatei
      // 
      this.lbl_LexwareDatei.AutoSize = true;
      this.lbl_LexwareDatei.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_LexwareDatei.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_LexwareDatei.Location = new System.Drawing.Point(22, 323);
      this.lbl_LexwareDatei.Name = "lbl_LexwareDatei";
      this.lbl_LexwareDatei.Size = new System.Drawing.Size(78, 13);
      this.lbl_LexwareDatei.TabIndex = 12;
      this.lbl_LexwareDatei.Text = "Lexware Datei:";
      // 
      // txt_DatumErsteAbrechnung
      // 
      this.txt_DatumErsteAbrechnung.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.txt_DatumErsteAbrechnung.Location = new System.Drawing.Point(172, 245);
      this.txt_DatumErsteAbrechnung.MaxLength = 7;
      this.txt_DatumErsteAbrechnung.Name = "txt_DatumErsteAbrechnung";
      this.txt_DatumErsteAbrechnung.Size = new System.Drawing.Size(162, 20);
      this.txt_DatumErsteAbrechnung.TabIndex = 11;
      this.txt_DatumErsteAbrechnung.TextChanged += new System.EventHandler(this.txt_DatumErsteAbrechnung_TextChanged);
      this.txt_DatumErsteAbrechnung.Enter += new System.EventHandler(this.txt_DatumErsteAbrechnung_OnFocus);
      this.txt_DatumErsteAbrechnung.Leave += new System.EventHandler(this.txt_DatumErsteAbrechnung_OnLeave);
      // 
      // lblDatumErsteAbrechnung
      // 
      this.lblDatumErsteAbrechnung.AutoSize = true;
      this.lblDatumErsteAbrechnung.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lblDatumErsteAbrechnung.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lblDatumErsteAbrechnung.Location = new System.Drawing.Point(22, 248);
      this.lblDatumErsteAbrechnung.Name = "lblDatumErsteAbrechnung";
      this.lblDatumErsteAbrechnung.Size = new System.Drawing.Size(128, 13);
      this.lblDatumErsteAbrechnung.TabIndex = 10;
      this.lblDatumErsteAbrechnung.Text = "Datum erste Abrechnung:";
      // 
      // txt_Importdatei
      // 
      this.txt_Importdatei.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.txt_Importdatei.Location = new System.Drawing.Point(172, 355);
      this.txt_Importdatei.Name = "txt_Importdatei";
      this.txt_Importdatei.ReadOnly = true;
      this.txt_Importdatei.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.txt_Importdatei.Size = new System.Drawing.Size(320, 20);
      this.txt_Importdatei.TabIndex = 16;
      this.txt_Importdatei.Enter += new System.EventHandler(this.txt_ImportDialog_OnFocus);
      this.txt_Importdatei.Leave += new System.EventHandler(this.txt_ImportDialog_OnLeave);
      // 
      // lbl_Importdatei
      // 
      this.lbl_Importdatei.AutoSize = true;
      this.lbl_Importdatei.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_Importdatei.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_Importdatei.Location = new System.Drawing.Point(22, 358);
      this.lbl_Importdatei.Name = "lbl_Importdatei";
      this.lbl_Importdatei.Size = new System.Drawing.Size(126, 13);
      this.lbl_Importdatei.TabIndex = 15;
      this.lbl_Importdatei.Text = "LuG/LODAS Importdatei:";
      // 
      // btn_Start
      // 
      this.btn_Start.Enabled = false;
      this.btn_Start.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.btn_Start.Location = new System.Drawing.Point(22, 433);
      this.btn_Start.Name = "btn_Start";
      this.btn_Start.Size = new System.Drawing.Size(80, 23);
      this.btn_Start.TabIndex = 18;
      this.btn_Start.Text = "Start";
      this.btn_Start.UseVisualStyleBackColor = true;
      this.btn_Start.Click += new System.EventHandler(this.btn_Start_Click);
      // 
      // btn_Beenden
      // 
      this.btn_Beenden.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btn_Beenden.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.btn_Beenden.Location = new System.Drawing.Point(120, 433);
      this.btn_Beenden.Name = "btn_Beenden";
      this.btn_Beenden.Size = new System.Drawing.Size(80, 23);
      this.btn_Beenden.TabIndex = 19;
      this.btn_Beenden.Text = "Beenden";
      this.btn_Beenden.UseVisualStyleBackColor = true;
      this.btn_Beenden.Click += new System.EventHandler(this.btn_Beenden_Click);
      // 
      // btn_Hilfe
      // 
      this.btn_Hilfe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.btn_Hilfe.Location = new System.Drawing.Point(450, 433);
      this.btn_Hilfe.Name = "btn_Hilfe";
      this.btn_Hilfe.Size = new System.Drawing.Size(80, 23);
      this.btn_Hilfe.TabIndex = 20;
      this.btn_Hilfe.Text = "Hilfe";
      this.btn_Hilfe.UseVisualStyleBackColor = true;
      this.btn_Hilfe.Click += new System.EventHandler(this.btn_Hilfe_Click);
      // 
      // btn_ImportDialog
      // 
      this.btn_ImportDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.btn_ImportDialog.Location = new System.Drawing.Point(500, 354);
      this.btn_ImportDialog.Name = "btn_ImportDialog";
      this.btn_ImportDialog.Size = new System.Drawing.Size(30, 23);
      this.btn_ImportDialog.TabIndex = 17;
      this.btn_ImportDialog.Text = "...";
      this.btn_ImportDialog.UseVisualStyleBackColor = true;
      this.btn_ImportDialog.Click += new System.EventHandler(this.btn_ImportDialog_Click);
      // 
      // btn_LexwareDialog
      // 
      this.btn_LexwareDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.btn_LexwareDialog.Location = new System.Drawing.Point(500, 319);
      this.btn_LexwareDialog.Name = "btn_LexwareDialog";
      this.btn_LexwareDialog.Size = new System.Drawing.Size(30, 23);
      this.btn_LexwareDialog.TabIndex = 14;
      this.btn_LexwareDialog.Text = "...";
      this.btn_LexwareDialog.UseVisualStyleBackColor = true;
      this.btn_LexwareDialog.Click += new System.EventHandler(this.btn_LexwareDialog_Click);
      // 
      // lbl_MeldungBeraternummer
      // 
      this.lbl_MeldungBeraternummer.AutoSize = true;
      this.lbl_MeldungBeraternummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_MeldungBeraternummer.ForeColor = System.Drawing.Color.FromArgb(234, 0, 0);
      this.lbl_MeldungBeraternummer.Location = new System.Drawing.Point(22, 196);
      this.lbl_MeldungBeraternummer.Name = "lbl_MeldungBeraternummer";
      this.lbl_MeldungBeraternummer.Size = new System.Drawing.Size(35, 13);
      this.lbl_MeldungBeraternummer.TabIndex = 21;
      this.lbl_MeldungBeraternummer.Text = "label1";
      this.lbl_MeldungBeraternummer.Visible = false;
      // 
      // lbl_MeldungMandantennummer
      // 
      this.lbl_MeldungMandantennummer.AutoSize = true;
      this.lbl_MeldungMandantennummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_MeldungMandantennummer.ForeColor = System.Drawing.Color.FromArgb(234, 0, 0);
      this.lbl_MeldungMandantennummer.Location = new System.Drawing.Point(22, 231);
      this.lbl_MeldungMandantennummer.Name = "lbl_MeldungMandantennummer";
      this.lbl_MeldungMandantennummer.Size = new System.Drawing.Size(35, 13);
      this.lbl_MeldungMandantennummer.TabIndex = 22;
      this.lbl_MeldungMandantennummer.Text = "label1";
      this.lbl_MeldungMandantennummer.Visible = false;
      // 
      // lbl_MeldungLexware
      // 
      this.lbl_MeldungLexware.AutoSize = true;
      this.lbl_MeldungLexware.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_MeldungLexware.ForeColor = System.Drawing.Color.FromArgb(234, 0, 0);
      this.lbl_MeldungLexware.Location = new System.Drawing.Point(22, 341);
      this.lbl_MeldungLexware.Name = "lbl_MeldungLexware";
      this.lbl_MeldungLexware.Size = new System.Drawing.Size(35, 13);
      this.lbl_MeldungLexware.TabIndex = 23;
      this.lbl_MeldungLexware.Text = "label1";
      this.lbl_MeldungLexware.Visible = false;
      // 
      // lbl_MeldungDatumErsteAbrechnung
      // 
      this.lbl_MeldungDatumErsteAbrechnung.AutoSize = true;
      this.lbl_MeldungDatumErsteAbrechnung.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_MeldungDatumErsteAbrechnung.ForeColor = System.Drawing.Color.FromArgb(234, 0, 0);
      this.lbl_MeldungDatumErsteAbrechnung.Location = new System.Drawing.Point(22, 266);
      this.lbl_MeldungDatumErsteAbrechnung.Name = "lbl_MeldungDatumErsteAbrechnung";
      this.lbl_MeldungDatumErsteAbrechnung.Size = new System.Drawing.Size(35, 13);
      this.lbl_MeldungDatumErsteAbrechnung.TabIndex = 24;
      this.lbl_MeldungDatumErsteAbrechnung.Text = "label1";
      this.lbl_MeldungDatumErsteAbrechnung.Visible = false;
      // 
      // lbl_DatumFormatierung
      // 
      this.lbl_DatumFormatierung.AutoSize = true;
      this.lbl_DatumFormatierung.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_DatumFormatierung.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lbl_DatumFormatierung.Location = new System.Drawing.Point(340, 248);
      this.lbl_DatumFormatierung.Name = "lbl_DatumFormatierung";
      this.lbl_DatumFormatierung.Size = new System.Drawing.Size(88, 13);
      this.lbl_DatumFormatierung.TabIndex = 25;
      this.lbl_DatumFormatierung.Text = "Format: MM/JJJJ";
      // 
      // lbl_MeldungImportDatei
      // 
      this.lbl_MeldungImportDatei.AutoSize = true;
      this.lbl_MeldungImportDatei.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lbl_MeldungImportDatei.ForeColor = System.Drawing.Color.FromArgb(234, 0, 0);
      this.lbl_MeldungImportDatei.Location = new System.Drawing.Point(22, 376);
      this.lbl_MeldungImportDatei.Name = "lbl_MeldungImportDatei";
      this.lbl_MeldungImportDatei.Size = new System.Drawing.Size(35, 13);
      this.lbl_MeldungImportDatei.TabIndex = 26;
      this.lbl_MeldungImportDatei.Text = "label1";
      this.lbl_MeldungImportDatei.Visible = false;
      // 
      // progressBar
      // 
      this.progressBar.Location = new System.Drawing.Point(22, 478);
      this.progressBar.Name = "progressBar";
      this.progressBar.Size = new System.Drawing.Size(508, 15);
      this.progressBar.TabIndex = 27;
      this.progressBar.Visible = false;
      // 
      // lblProgressBezeichnung
      // 
      this.lblProgressBezeichnung.AutoSize = true;
      this.lblProgressBezeichnung.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lblProgressBezeichnung.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.lblProgressBezeichnung.Location = new System.Drawing.Point(22, 495);
      this.lblProgressBezeichnung.Name = "lblProgressBezeichnung";
      this.lblProgressBezeichnung.Size = new System.Drawing.Size(35, 13);
      this.lblProgressBezeichnung.TabIndex = 28;
      this.lblProgressBezeichnung.Text = "label1";
      this.lblProgressBezeichnung.Visible = false;
      // 
      // lblVerarbeitungsfehler
      // 
      this.lblVerarbeitungsfehler.AutoSize = true;
      this.lblVerarbeitungsfehler.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.lblVerarbeitungsfehler.ForeColor = System.Drawing.Color.FromArgb(234, 0, 0);
      this.lblVerarbeitungsfehler.Location = new System.Drawing.Point(22, 535);
      this.lblVerarbeitungsfehler.Name = "lblVerarbeitungsfehler";
      this.lblVerarbeitungsfehler.Size = new System.Drawing.Size(35, 13);
      this.lblVerarbeitungsfehler.TabIndex = 29;
      this.lblVerarbeitungsfehler.Text = "label1";
      this.lblVerarbeitungsfehler.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblVerarbeitungsfehler.Visible = false;
      // 
      // llBenutzerLogdatei
      // 
      this.llBenutzerLogdatei.ActiveLinkColor = System.Drawing.Color.Navy;
      this.llBenutzerLogdatei.AutoSize = true;
      this.llBenutzerLogdatei.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.llBenutzerLogdatei.ForeColor = System.Drawing.Color.Blue;
      this.llBenutzerLogdatei.LinkColor = System.Drawing.Color.Blue;
      this.llBenutzerLogdatei.Location = new System.Drawing.Point(22, 515);
      this.llBenutzerLogdatei.Name = "llBenutzerLogdatei";
      this.llBenutzerLogdatei.Size = new System.Drawing.Size(55, 13);
      this.llBenutzerLogdatei.TabIndex = 30;
      this.llBenutzerLogdatei.TabStop = true;
      this.llBenutzerLogdatei.Text = "linkLabel1";
      this.llBenutzerLogdatei.Visible = false;
      this.llBenutzerLogdatei.VisitedLinkColor = System.Drawing.Color.Navy;
      this.llBenutzerLogdatei.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llBenutzerLogdatei_LinkClicked);
      // 
      // btnRestart
      // 
      this.btnRestart.Enabled = false;
      this.btnRestart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
      this.btnRestart.Location = new System.Drawing.Point(22, 433);
      this.btnRestart.Name = "btnRestart";
      this.btnRestart.Size = new System.Drawing.Size(80, 23);
      this.btnRestart.TabIndex = 31;
      this.btnRestart.Text = "Neustart";
      this.btnRestart.UseVisualStyleBackColor = true;
      this.btnRestart.Visible = false;
      this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
      // 
      // pbBeraternummer
      // 
      this.pbBeraternummer.Image = ((System.Drawing.Image)(resources.GetObject("pbBeraternummer.Image")));
      this.pbBeraternummer.Location = new System.Drawing.Point(150, 175);
      this.pbBeraternummer.Name = "pbBeraternummer";
      this.pbBeraternummer.Size = new System.Drawing.Size(16, 20);
      this.pbBeraternummer.TabIndex = 33;
      this.pbBeraternummer.TabStop = false;
      this.pbBeraternummer.Visible = false;
      // 
      // pbMandantennummer
      // 
      this.pbMandantennummer.Image = ((System.Drawing.Image)(resources.GetObject("pbMandantennummer.Image")));
      this.pbMandantennummer.Location = new System.Drawing.Point(150, 210);
      this.pbMandantennummer.Name = "pbMandantennummer";
      this.pbMandantennummer.Size = new System.Drawing.Size(16, 16);
      this.pbMandantennummer.TabIndex = 34;
      this.pbMandantennummer.TabStop = false;
      this.pbMandantennummer.Visible = false;
      // 
      // pbDatumersteAbrechnung
      // 
      this.pbDatumersteAbrechnung.Image = ((System.Drawing.Image)(resources.GetObject("pbDatumersteAbrechnung.Image")));
      this.pbDatumersteAbrechnung.Location = new System.Drawing.Point(150, 245);
      this.pbDatumersteAbrechnung.Name = "pbDatumersteAbrechnung";
      this.pbDatumersteAbrechnung.Size = new System.Drawing.Size(16, 16);
      this.pbDatumersteAbrechnung.TabIndex = 35;
      this.pbDatumersteAbrechnung.TabStop = false;
      this.pbDatumersteAbrechnung.Visible = false;
      // 
      // pbImport
      // 
      this.pbImport.Image = ((System.Drawing.Image)(resources.GetObject("pbImport.Image")));
      this.pbImport.Location = new System.Drawing.Point(150, 355);
      this.pbImport.Name = "pbImport";
      this.pbImport.Size = new System.Drawing.Size(16, 20);
      this.pbImport.TabIndex = 37;
      this.pbImport.TabStop = false;
      this.pbImport.Visible = false;
      // 
      // pbLexware
      // 
      this.pbLexware.Image = ((System.Drawing.Image)(resources.GetObject("pbLexware.Image")));
      this.pbLexware.Location = new System.Drawing.Point(150, 320);
      this.pbLexware.Name = "pbLexware";
      this.pbLexware.Size = new System.Drawing.Size(16, 20);
      this.pbLexware.TabIndex = 38;
      this.pbLexware.TabStop = false;
      this.pbLexware.Visible = false;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
      this.label1.ForeColor = System.Drawing.Color.FromArgb(60, 60, 60);
      this.label1.Location = new System.Drawing.Point(19, 42);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(280, 13);
      this.label1.TabIndex = 39;
      this.label1.Text = "Werkzeug zur Erstellung einer ASCII-Importdatei";
      // 
      // LexwareDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
      this.CancelButton = this.btn_Beenden;
      this.ClientSize = new System.Drawing.Size(551, 562);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.pbLexware);
      this.Controls.Add(this.pbImport);
      this.Controls.Add(this.pbDatumersteAbrechnung);
      this.Controls.Add(this.pbMandantennummer);
      this.Controls.Add(this.pbBeraternummer);
      this.Controls.Add(this.btnRestart);
      this.Controls.Add(this.llBenutzerLogdatei);
      this.Controls.Add(this.lblVerarbeitungsfehler);
      this.Controls.Add(this.lblProgressBezeichnung);
      this.Controls.Add(this.progressBar);
      this.Controls.Add(this.lbl_MeldungImportDatei);
      this.Controls.Add(this.lbl_DatumFormatierung);
      this.Controls.Add(this.lbl_MeldungLexware);
      this.Controls.Add(this.lbl_MeldungDatumErsteAbrechnung);
      this.Controls.Add(this.lbl_MeldungMandantennummer);
      this.Controls.Add(this.lbl_MeldungBeraternummer);
      this.Controls.Add(this.btn_LexwareDialog);
      this.Controls.Add(this.btn_ImportDialog);
      this.Controls.Add(this.btn_Hilfe);
      this.Controls.Add(this.btn_Beenden);
      this.Controls.Add(this.btn_Start);
      this.Controls.Add(this.txt_Importdatei);
      this.Controls.Add(this.lbl_Importdatei);
      this.Controls.Add(this.txt_LexwareDatei);
      this.Controls.Add(this.lbl_LexwareDatei);
      this.Controls.Add(this.txt_DatumErsteAbrechnung);
      this.Controls.Add(this.lblDatumErsteAbrechnung);
      this.Controls.Add(this.txt_Mandantennummer);
      this.Controls.Add(this.lbl_Mandantennummer);
      this.Controls.Add(this.txt_Beraternummer);
      this.Controls.Add(this.lblBeraternummer);
      this.Controls.Add(this.rb_LODAS);
      this.Controls.Add(this.rb_LuG);
      this.Controls.Add(this.lbl_SoftwareAuswahl);
      this.Controls.Add(this.lbl_Software);
      this.Controls.Add(this.lbl_Ueberschrift);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "LexwareDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Datenimport Lohn (System Lexware) V";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LexwareDialog_FormClosing);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LexwareDialog_FormClosed);
      ((System.ComponentModel.ISupportInitialize)(this.pbBeraternummer)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbMandantennummer)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbDatumersteAbrechnung)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbImport)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbLexware)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

  }
}
