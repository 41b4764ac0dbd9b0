using System;
using System.Reflection;
using System.Windows.Forms;

namespace DiagHead
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            this.Text = "About " + Application.ProductName;
            this.infoLabel.Text = Application.ProductName + "\r\nVersion " + Application.ProductVersion + "\r\n"
                + ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
        }
    }
}
