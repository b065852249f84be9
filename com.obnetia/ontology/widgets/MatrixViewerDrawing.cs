/*
 * The data and drawing half of MatrixViewer. setData takes the columns (each column key mapped to
 * a table of row keys and their bool[] type flags) and the rows, and names both by their keys'
 * strings. doDraw paints one pixel per column and row past xOffset and yOffset into offScreenBmp,
 * where the other half reads cell colours back against backgroundColor, then shows it with the
 * selected rows and columns marked in the margins and the dragged box on top.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace com.obnetia.ontology.widgets
{
	public partial class MatrixViewer
	{
		public void setData(Hashtable columns, Hashtable rows)
		{
			matrix = new Hashtable();
			noItems = 0;
			foreach (object key in columns.Keys)
			{
				Hashtable column = (Hashtable)columns[key];
				matrix[key.ToString()] = column;
				foreach (bool[] map in column.Values)
					noItems = Math.Max(noItems, map.Length);
			}
			elements = rows;
			ontNames = new string[matrix.Count];
			matrix.Keys.CopyTo(ontNames, 0);
			Array.Sort(ontNames);
			geneNames = new string[rows.Count];
			int i = 0;
			foreach (object key in rows.Keys)
				geneNames[i++] = key.ToString();
			Array.Sort(geneNames);
			selectedOntologyTerms = new bool[ontNames.Length];
			selectedGeneNames = new bool[geneNames.Length];
			stats = new Hashtable();
			replotData = true;
			if (Parent != null)
				ParentOnResize(Parent, EventArgs.Empty);
			Invalidate();
		}

		protected void doDraw(Graphics g)
		{
			if (matrix == null)
				return;
			if (replotData || offScreenBmp == null)
			{
				// A type is drawn while its context menu item is checked; types without an item
				// are always drawn.
				drawMap = new bool[noItems];
				for (int k = 0; k < drawMap.Length; k++)
					drawMap[k] = k >= contextMenu1.MenuItems.Count || contextMenu1.MenuItems[k].Checked;
				offScreenBmp = new Bitmap(ontNames.Length + xOffset + 2, geneNames.Length + yOffset);
				offScreenDC = Graphics.FromImage(offScreenBmp);
				offScreenDC.Clear(backgroundColor);
				for (int i = 0; i < ontNames.Length; i++)
				{
					Hashtable column = (Hashtable)matrix[ontNames[i]];
					for (int j = 0; j < geneNames.Length; j++)
					{
						bool[] map = (bool[])column[geneNames[j]];
						if (map == null)
							continue;
						for (int k = 0; k < map.Length; k++)
						{
							if (map[k] && drawMap[k])
							{
								offScreenBmp.SetPixel(i + xOffset, j + yOffset, getColorForMap(map, j, i));
								break;
							}
						}
					}
				}
				replotData = false;
			}
			g.Clear(BackColor);
			g.DrawImage(offScreenBmp, 0, 0);
			for (int i = 0; i < selectedOntologyTerms.Length; i++)
				if (selectedOntologyTerms[i])
					g.DrawLine(Pens.Red, i + xOffset, 0, i + xOffset, yOffset - 2);
			for (int j = 0; j < selectedGeneNames.Length; j++)
				if (selectedGeneNames[j])
					g.DrawLine(Pens.Red, 0, j + yOffset, xOffset - 2, j + yOffset);
			if (boxStart)
				drawBoundingBox(g, Pens.Black, fromx, fromy, tox, toy);
		}
	}
}
