// Stand-in for the host program's library: its skinned controls, drawn plainly.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyreZo
{
	/// <summary>
	/// The host's dialog form (rounded and skinned there, a plain form here).
	/// </summary>
	public class RoundForm : Form
	{
	}

	/// <summary>
	/// A button that shows its caption (and ImageOn while pressed, ImageOff otherwise, where set).
	/// </summary>
	public class ImgButton : UserControl
	{
		private string caption = "";
		private bool pressed;
		public bool CaptionAtBottom;
		public bool ShowFocusRect;
		public Image ImageOn;
		public Image ImageOff;

		public ImgButton()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public ImgButton(string caption, Image imageOn, Image imageOff) : this()
		{
			Caption = caption;
			ImageOn = imageOn;
			ImageOff = imageOff;
		}

		public string Caption
		{
			get { return caption; }
			set { caption = value ?? ""; Text = caption; Invalidate(); }
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			return TextRenderer.MeasureText(caption, Font) + new Size(16, 8);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pressed = true;
			Invalidate();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			pressed = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = new Rectangle(0, 0, Width - 1, Height - 1);
			Image image = pressed ? ImageOn : ImageOff;
			if (image != null)
				e.Graphics.DrawImage(image, bounds);
			else
				ControlPaint.DrawButton(e.Graphics, ClientRectangle, pressed ? ButtonState.Pushed : ButtonState.Normal);
			TextFormatFlags flags = TextFormatFlags.HorizontalCenter | (CaptionAtBottom ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter);
			TextRenderer.DrawText(e.Graphics, caption, Font, bounds, Enabled ? ForeColor : SystemColors.GrayText, flags);
		}
	}

	public enum FlexListBoxSelMode
	{
		HighLight,
		SELECT_SAME_COLOR,
	}

	/// <summary>
	/// An item of a FlexComboBox: the text it shows and the value behind it.
	/// </summary>
	public class FlexListItem
	{
		public string ItemText;
		public string ItemValue;
		public Image ItemImage;
		public Image ItemSelImage;

		public FlexListItem(string itemText, string itemValue, Image itemImage, Image itemSelImage)
		{
			ItemText = itemText;
			ItemValue = itemValue;
			ItemImage = itemImage;
			ItemSelImage = itemSelImage;
		}

		public override string ToString()
		{
			return ItemText;
		}
	}

	/// <summary>
	/// An owner-drawn combo box of FlexListItems: each item shows its text, the chosen one in DefaultSelColor.
	/// </summary>
	public class FlexComboBox : ComboBox
	{
		public Color BackGroundColorDropDown;
		public Color BackGroundColorDropDownTwo;
		public Color BorderColor;
		public Image CaptionImage;
		public Color DefaultBGColor = Color.White;
		public Color DefaultSelColor = Color.Cyan;
		public Color ForeSelColor = Color.Black;
		public int HorizontalItemMargin;
		public int ImageWidth;
		public Color IndicatorColor;
		public FlexListBoxSelMode ItemSelectionMode;
		public int VerticalItemMargin;

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			e.ItemHeight = Font.Height + 2 * VerticalItemMargin + 2;
			base.OnMeasureItem(e);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= Items.Count)
				return;
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			using (Brush back = new SolidBrush(selected ? DefaultSelColor : DefaultBGColor))
				e.Graphics.FillRectangle(back, e.Bounds);
			Rectangle textBounds = new Rectangle(e.Bounds.X + HorizontalItemMargin + ImageWidth, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
			TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(), Font, textBounds, selected ? ForeSelColor : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			base.OnDrawItem(e);
		}
	}

	/// <summary>
	/// The host's framed panel (curved, with a header there; a plain bordered panel here).
	/// </summary>
	public class flexInfoArcPanel : Panel
	{
		public Color BorderColor;
		public float BorderWidth;
		public int Curvature;
		public Color HeaderBorderColor;
		public Image HeaderCaptionImage;
		public string HeaderCaptionText;
		public bool ShowHeader;
	}

	/// <summary>
	/// A read-only text column of the host's grids.
	/// </summary>
	public class DataGridLabelColumn : DataGridTextBoxColumn
	{
	}
}
