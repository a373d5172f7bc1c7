/*
 * Creates a new Windows Forms form with a WPF window's title and bounds, truncated to integers; a
 * null window gives null.
 */
using System.Windows;
using System.Windows.Forms;

namespace Library
{
	public class UIThunk
	{
		static public Form WindowToForm(Window a_window)
		{
			Form		form;

			if (a_window == null) return null;
			form = new Form();
			form.Text = a_window.Title;
			form.SetBounds((int)a_window.Left, (int)a_window.Top, (int)a_window.Width, (int)a_window.Height);
			return form;
		}
	}
}
