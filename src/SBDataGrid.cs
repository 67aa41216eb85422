/*
 * Keeps a DataGrid's vertical scroll bar visible: the constructor shows it and hooks
 * VisibleChanged, and whenever the grid hides the bar the handler places it back and shows it
 * again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyreZo
{
	/// <summary>
	/// data grid that always shows its vertical scroll bar
	/// </summary>
	public class SBDataGrid : DataGrid
	{
		private int CAPTIONHEIGHT = 21;
		private int BORDERWIDTH = 2;

		public SBDataGrid()
		{
			VertScrollBar.Visible=true;
			VertScrollBar.VisibleChanged+=new EventHandler(ShowScrollBars);
		}
		
		private void ShowScrollBars(object sender, EventArgs e)
		{
			if (!VertScrollBar.Visible)
			{
				int ScrollBarWidth=VertScrollBar.Width;
				// Places the bar at the right edge inside the border and below the 21-pixel
				// caption, with its height reduced by both; a client height of 300 gives a bar 277
				// high.
				VertScrollBar.Location=new Point(ClientRectangle.Width-ScrollBarWidth-BORDERWIDTH,CAPTIONHEIGHT);
				VertScrollBar.Size=new Size(ScrollBarWidth,ClientRectangle.Height-CAPTIONHEIGHT-BORDERWIDTH);
				VertScrollBar.Show();
			}
		}
	}
}
