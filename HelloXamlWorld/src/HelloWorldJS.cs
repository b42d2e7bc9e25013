/*
 * Starts a Windows Forms window from inside a JScript engine scope. ProgramEntry.Main builds an
 * engine and global scope, and ScriptLauncher.Run pushes that scope, imports the UI namespaces and
 * then calls MyForm.Main. MyForm.Main gives the form its own new engine through INeedEngine and
 * runs the message loop. On load the label shows the assembly's full name in a message box, and
 * each of the three buttons reports its own text.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;

namespace HelloXamlWorld {
[Serializable()]
public class MyForm : System.Windows.Forms.Form, INeedEngine {
  private System.Windows.Forms.ToolTip tool;
  private System.Windows.Forms.Label lbl;
  private System.Windows.Forms.Panel panel5;
  private System.Windows.Forms.DataGrid grid;
  private System.Windows.Forms.Button btnRgt;
  private System.Windows.Forms.Button btnBot;
  private System.Windows.Forms.Button button3;
  private System.ComponentModel.IContainer components;
  /// <summary>
  /// Reads and writes lbl.Text directly, so onFrmLoad shows exactly the text it has just assigned.
  /// </summary>
  private string WhatsInLabel {
    get { return lbl.Text; }
    set { lbl.Text = value; }
  }
  public static void Main() {
    Application.EnableVisualStyles();
    MyForm form1 = new MyForm();
    ((INeedEngine)form1).SetEngine(VsaEngine.CreateEngine());
    Application.Run(form1);
  }
  
  public MyForm() {
    THIS_IS_JAVASCRIPT_FORM();
    // Controls exist only after InitializeComponent, so nothing may use lbl, grid or the buttons
    // before this call.
    InitializeComponent();
  }
  
  
  private void THIS_IS_JAVASCRIPT_FORM() {
  }
  
  
  public virtual void BtnClick(object sender, System.EventArgs args) {
    // Every button's Click is wired here, so sender is always a Button; its Text may contain "&",
    // as in "&Left".
    Button btn1 = (Button)sender;
    MessageBox.Show("Hello, World from " + btn1.Text);
  }
  
  
  public virtual void onFrmLoad(object sender, System.EventArgs args) {
    // Runs on Load, replacing the designer text before the form is first shown.
    lbl.Text = System.Reflection.Assembly.GetExecutingAssembly().FullName;
    MessageBox.Show(WhatsInLabel);
  }
  
    /// <summary>
    /// The sizes fit together: a client area of 792x656 minus the 23-high top label leaves 633 for
    /// the side buttons and panel. The two 75-wide side buttons leave 642 for the bottom button.
    /// </summary>
    private void InitializeComponent() {
    this.components = new System.ComponentModel.Container();
    this.tool = new System.Windows.Forms.ToolTip(this.components);
    this.lbl = new System.Windows.Forms.Label();
    this.panel5 = new System.Windows.Forms.Panel();
    this.grid = new System.Windows.Forms.DataGrid();
    this.btnRgt = new System.Windows.Forms.Button();
    this.btnBot = new System.Windows.Forms.Button();
    this.button3 = new System.Windows.Forms.Button();
    this.panel5.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
    this.SuspendLayout();
    this.tool.ShowAlways = true;
    this.lbl.Dock = System.Windows.Forms.DockStyle.Top;
    this.lbl.Font = new System.Drawing.Font("Lucida Handwriting", 9.75F);
    this.lbl.ForeColor = System.Drawing.Color.Green;
    this.lbl.Location = new System.Drawing
.Point(0,0);
    this.lbl.Name = "lbl";
    this.lbl.Size = new System.Drawing.Size(792, 23);
    this.lbl.TabIndex = 6;
    this.lbl.Text = "Filled Hyperlink";
    this.panel5.Controls.Add(this.grid);
    this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
    this.panel5.Location = new System.Drawing.Point(0, 23);
    this.panel5.Name = "panel5";
    this.panel5.Size = new System.Drawing.Size(792, 633);
    this.panel5.TabIndex = 5;
    this.grid.DataMember = "";
    this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
    this.grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
    this.grid.Location = new System.Drawing.Point(0, 0);
    this.grid.Name = "grid";
    this.grid.Size = new System.Drawing.Size(792, 633);
    this.grid.TabIndex = 0;
    this.btnRgt.Dock = System.Windows.Forms.DockStyle.Right;
    this.btnRgt.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.btnRgt.Location = new System.Drawing.Point(717, 23);
    this.btnRgt.Name = "btnRgt";
    this.btnRgt.Size = new System.Drawing.Size(75, 633);
    this.btnRgt.TabIndex = 4;
    this.btnRgt.Text = "Right";
    this.btnRgt.Click += new System.EventHandler(this.BtnClick);
    this.btnBot.Dock = System.Windows.Forms.DockStyle.Bottom;
    this.btnBot.Location = new System.Drawing.Point(75, 633);
    this.btnBot.Name = "btnBot";
    this.btnBot.Size = new System.Drawing.Size(642, 23);
    this.btnBot.TabIndex = 2;
    this.btnBot.Text = "Bottom";
    this.btnBot.Click += new System.EventHandler(this.BtnClick);
    this.button3.Dock = System.Windows.Forms.DockStyle.Left;
    this.button3.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.button3.Location = new System.Drawing.Point(0, 23);
    this.button3.Name = "button3";
    this.button3.Size = new System.Drawing.Size(75, 633);
    this.button3.TabIndex = 3;
    this.button3.Text = "&Left";
    this.button3.Click += new System.EventHandler(this.BtnClick);
    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
    this.ClientSize = new System.Drawing.Size(792, 656);
    this.Controls.Add(this.btnBot);
    this.Controls.Add(this.button3);
    this.Controls.Add(this.btnRgt);
    this.Controls.Add(this.panel5);
    this.Controls.Add(this.lbl);
    this.Name = "MyForm";
    this.Text = "Hello, World";
    this.Load += new System.EventHandler(this.onFrmLoad);
    this.panel5.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
    this.ResumeLayout(false);

    }
    
  protected override void Dispose(bool disposing) {
      // The container is created in InitializeComponent, so it is null if Dispose runs before
      // that; disposing it releases the tooltip registered with it.
      if (disposing && this.components != null) {
          this.components.Dispose();
      }
    base.Dispose(disposing);
  }
  
  
  /// <summary>
  /// The engine is not serialized, so a deserialized form starts with none and gets a fresh one on
  /// first GetEngine.
  /// </summary>
  [System.NonSerialized()]
  private VsaEngine m_engine;
  /// <summary>
  /// Creates an engine lazily when none was set, so the getter never returns null; Main sets one
  /// before Run.
  /// </summary>
  VsaEngine INeedEngine.GetEngine() {
    if (m_engine == null) {
      m_engine = VsaEngine.CreateEngine();
    }
    return m_engine;
  }
  
  
  void INeedEngine.SetEngine(VsaEngine engine) {
    m_engine = engine;
  }
}
}
[CompilerGlobalScopeAttribute()]
  public class ScriptLauncher : GlobalScope {
    /// <summary>
    /// Passing inst.engine makes this scope share the engine that owns the wrapped global scope.
    /// </summary>
    public ScriptLauncher(GlobalScope inst) : base(inst, inst.engine) {} 
  public object Run() {
    // Pushed before the imports so they register in this scope; popped after the form returns.
    engine.PushScriptObject(this);
    Import.JScriptImport("System", engine);
    Import.JScriptImport("System.Drawing", engine);
    Import.JScriptImport("System.Windows.Forms", engine);
    Import.JScriptImport("System.Reflection", engine);
    Package.JScriptPackage("HelloXamlWorld", engine);
    // Runs the form's message loop on this thread; PopScriptObject below is reached only after the
    // window closes.
    HelloXamlWorld.MyForm.Main();
    
    engine.PopScriptObject();
    return null;
  }
}
public class ProgramEntry
{
  public static void Main(string[] args) {
    // Creates the engine and its global scope with the listed assembly references, so the
    // namespaces imported in Run can be resolved.
    GlobalScope _gScope = VsaEngine.CreateEngineAndGetGlobalScope(true, 
      new string[] {"System, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "System.Drawing, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Windows.Forms, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", "mscorlib, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" });
    ScriptLauncher main = new ScriptLauncher(_gScope);
    // Blocks until the form's message loop ends.
    main.Run();
  }
}
