// Example: the HidPropertyGrid control in a window, showing the card properties that definitions.csv
// describes with the values of values.csv; every change is saved back to values.csv.
using System;
using System.Windows.Forms;
using HidPropertyGridControls;

static class Program
{
    [STAThread]
    static void Main()
    {
        string error = "";
        HidPropertyGrid grid = new HidPropertyGrid("definitions.csv");
        grid.LoadProperties("values.csv", ref error);
        grid.PropertyChanged += (sender, e) => grid.SaveProperties("values.csv", true, ref error);
        grid.Dock = DockStyle.Fill;
        grid.Show("Operator");

        Form form = new Form();
        form.Text = "HidPropertyGrid example";
        form.Controls.Add(grid);
        Application.Run(form);
    }
}
