/*
 * Shows an Autoprogressbar at 150 of 200, docked above a PropertyGrid bound to it, so each
 * property can be edited and its effect seen live.
 */
using System;
using System.Windows.Forms;
using AutoProgress;

namespace Example
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var bar = new Autoprogressbar { Dock = DockStyle.Top, Height = 24, Max = 200, Val = 150 };
            var grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = bar };
            var form = new Form { Text = "Autoprogressbar", Width = 480, Height = 400 };
            form.Controls.Add(grid);
            form.Controls.Add(bar);
            Application.Run(form);
        }
    }
}
