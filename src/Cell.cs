/*
 * Lets the player draw a path on the grid, starting from a numbered cell and moving across
 * neighbouring cells. All in-progress state lives in static Game fields. A press on a numbered
 * cell starts Game.cPath, and OnDragOver then extends it by one orthogonal step or backs up one
 * step. On release the path is committed if its cell count equals the value, and discarded
 * otherwise. Pressing a committed cell deletes its path, and in hint mode releasing an end cell
 * reveals its value.
 */
using UnityEngine;

public class Cell : MonoBehaviour 
{	
	
	public UILabel Lbl;
	
	public UISprite left,right,up,down,circle,xSprite;
	
	public int X,Y,Value;
	
	public bool IsEnd;

	
	/// <summary>
	/// Pressed marks cells in the path being drawn; Used marks cells of a committed path, which
	/// blocks drag-over and makes a later press remove that path.
	/// </summary>
	public bool Opened, Pressed,Used;


	private void Start()
	{		
		UpdateState();
		circle.enabled = !(Value ==0);
	}
	
	/// <summary>
	/// Empty cells show a blank, opened end cells show their value plus a suffix, unopened end
	/// cells show a cross sprite instead of text, and other cells show their number.
	/// </summary>
	public void UpdateState()
	{
		if (Value == 0)
		{
			Lbl.text = " ";
		}
		else
		if (IsEnd && Opened)
		{
			Lbl.text = Value + "х";
		}
		else 
		if (IsEnd)
		{
			Lbl.text = string.Empty;
			xSprite.enabled = true;
		}
		else			
		Lbl.text = Value.ToString();

		if (Value == 1)
		{
			GetComponent<UISprite>().color = Game.instance.Colors[Value];
		}

	}

	/// <summary>
	/// Set only when a press starts a path on a numbered cell; OnDragOver ignores drags until then.
	/// </summary>
	public static bool CorrectStart = false;

	public static bool globalPressed = false;
	private void OnPress( bool press )
	{
		if( Game.uiLocked )
			return;
		
			
		if ( Used && !Game.hintMode )			
		{
			if( Game.StartCell != null)
			{
				Game.StartCell.circle.color = Game.instance.Colors[0];
				Game.StartCell.circle.spriteName = "dot";
				Game.StartCell.circle.MakePixelPerfect();			
			}
			
			foreach(string str in Game.CooUsed)
			{
				// Only the first two characters of each stored coordinate string are parsed, so
				// "35" maps to GameField[3,5] and each coordinate must be a single digit.
				GameObject go = Game.GameField[int.Parse(str[0].ToString()),int.Parse(str[1].ToString())];
				go.GetComponent<Cell>().Pressed = false;
				go.GetComponent<Cell>().HideLines();
			}
			
			Game.StartCell = null;
			
			Game.instance.DeletePath(new Point(X,Y));
			
			Game.SaveGame();
			
			Game.cPath = null;
			
			Menu.soundGO.GetComponent<Sound>().PlayRemovePath();
		}
		
		else 
		
		if ( Game.hintMode && !press )
		{
			if(IsEnd)			
			{
				Game.OpenedCells.Add(new Point(X,Y));
				Opened = true;
				UpdateState();
				Game.instance.OnHintMode();
				Game.SaveGame();
			}
			
			return;
		}
		
		else
		
		if ( Game.hintMode && press )
		{
			return;
		}
		
		else
		if(IsEnd && !Used)
		{		
			return;
		}

		else
		if(press && Value != 0)
		{
			Menu.soundGO.GetComponent<Sound>().PlayStartPath();
			globalPressed = true;
			Game.StartCell = this;
			CorrectStart = true;
			Game.LettersUsed.Add(Value.ToString());
			Game.CooUsed.Add(X + string.Empty +Y);
			Game.cPath = new Path(Value);

			Game.cPath.startPoint = new Point(X,Y);
			circle.color = Game.instance.Colors[Value];
			circle.spriteName = "dot_white";
			circle.MakePixelPerfect();
		}
		else
		{
			if( Game.CooUsed.Count == 0 )
				return;
			
			CorrectStart = false;
			
			if( Game.LettersUsed.Count <= 1 )
			{
				circle.color = Game.instance.Colors[0];
				circle.spriteName = "dot";
				circle.MakePixelPerfect();
			}
			
			string str = string.Empty;
			foreach( string s in Game.LettersUsed)
			{
				str += s;
			}
				
			// With start 3, drag rules force the cells 3, 0 and a numbered end, giving "303": its
			// length 3 equals Value, and EndValue is nonzero, so the path is committed.
			if(str.Replace("-",string.Empty).Length == Value &&  Game.cPath != null && Game.cPath.EndValue != 0)
			{
				Menu.soundGO.GetComponent<Sound>().PlayEndPath();
				
				if (Game.tutStep == 2)
				{
				    Game.instance.ShowStep3();
				}
				else
				if (Game.tutStep == 4)
				{
				    Game.instance.ShowStep5();
				}
				
				if ( Value != 0 )
				{
					Game.MoveCount++;
					Game.instance.UpdateMoveCount();
				}
				
				if( Game.cPath != null )
				{
					Game.Paths.Add(Game.cPath);
					Game.instance.UpdatePathCount();
					Game.cPath = null;
					Game.StartCell = null;
				}
				
				// Marking every visited cell Used lets a later press on any of them remove the
				// whole path.
				foreach( string str1 in Game.CooUsed)
				{
					GameObject go = Game.GameField[int.Parse(str1[0].ToString()),int.Parse(str1[1].ToString())];
					go.GetComponent<Cell>().Used = true;
				}
				
				Game.SaveGame();
				
				// The level completes once the committed path count reaches PairCount.
				if( Game.PairCount == Game.Paths.Count )
				{
					Game.instance.OnComplete();
				}
			}
			else
			{
				Game.cPath = null;
				
				if( Game.StartCell != null)
				{
					Game.StartCell.circle.color = Game.instance.Colors[0];
					circle.spriteName = "dot";
					circle.MakePixelPerfect();			
				}
				
				foreach(string str1 in Game.CooUsed)
				{
					GameObject go = Game.GameField[int.Parse(str1[0].ToString()),int.Parse(str1[1].ToString())];
					go.GetComponent<Cell>().Pressed = false;
					go.GetComponent<Cell>().HideLines();
				}				
			}
			
			Game.LettersUsed.Clear();
			Game.CooUsed.Clear();
		}
	}
	
	private void OnDragOver()
	{
		
		if(Used || !CorrectStart)
			return;
		
		if(!Game.CooUsed.Contains(X + string.Empty +Y) && !Pressed && IsNear() && Game.LettersUsed.Count != Game.StartCell.Value)
		{		
			// A step may land on an empty cell, an unopened end cell, or an opened cell whose
			// value matches the start.
			if(Value == 0 || (IsEnd && !Opened) || (Opened && Value ==Game.StartCell.Value))
			{
				// A numbered cell may only fill the last slot: with start 3 and one cell visited,
				// 3 - 1 = 2 > 1 rejects it, while with two visited it is allowed.
				if( Game.StartCell.Value - Game.LettersUsed.Count > 1 && Value != 0 )
					return;
				
				ShowLine();
				Game.cPath.midPoints.Add(new Point(X,Y));
				Game.cPath.EndValue = Value;
				circle.color = Game.instance.Colors[Game.StartCell.Value];
				circle.spriteName = "dot_white";
				circle.MakePixelPerfect();
				Game.LettersUsed.Add(Value.ToString());
				Game.CooUsed.Add(X + string.Empty +Y);
				Pressed = true;
				return;
			}
		}
		
		// Dragging back onto the second-to-last cell undoes one step: it hides this cell's
		// connector and pops the last cell from all three lists.
		if(Game.CooUsed.Count>=2 && Game.CooUsed[Game.CooUsed.Count-2] == X + string.Empty +Y)
		{
			HideLines();
			string str1 =  Game.CooUsed[Game.CooUsed.Count-1];
			GameObject go = Game.GameField[int.Parse(str1[0].ToString()),int.Parse(str1[1].ToString())];
			go.GetComponent<Cell>().circle.color = Game.instance.Colors[0];
			go.GetComponent<Cell>().circle.spriteName = "dot";
			go.GetComponent<Cell>().circle.MakePixelPerfect();			
			go.GetComponent<Cell>().Pressed = false;

			Game.CooUsed.RemoveAt(Game.CooUsed.Count-1);
			Game.LettersUsed.RemoveAt(Game.LettersUsed.Count-1);
			Game.cPath.midPoints.RemoveAt(Game.cPath.midPoints.Count-1);
		}
	}
	
	/// <summary>
	/// Accepts any cell when nothing is visited; otherwise this cell must share a row or column
	/// with the last visited cell and differ by at most one in the other coordinate.
	/// </summary>
	private bool IsNear()
	{
		if(Game.CooUsed.Count == 0)
			return true;
		
		if(X == int.Parse(Game.CooUsed[Game.CooUsed.Count - 1][0].ToString())
		   && Mathf.Abs(Y - int.Parse(Game.CooUsed[Game.CooUsed.Count -1][1].ToString())) <=1)
		{
			return true;
		}
		
		if(Y == int.Parse(Game.CooUsed[Game.CooUsed.Count - 1][1].ToString())
		   && Mathf.Abs(X - int.Parse(Game.CooUsed[Game.CooUsed.Count -1][0].ToString())) <=1)
		{
			return true;
		}		
		
		return false;
	}
	
	public void HideLines()
	{
		right.gameObject.SetActive(false);
		left.gameObject.SetActive(false);
		up.gameObject.SetActive(false);
		down.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Colours the previous cell's connectors with the start colour and shows the one facing this
	/// cell: same X and larger Y gives right, larger X gives down.
	/// </summary>
	public void ShowLine()
	{
		if( Game.CooUsed.Count < 1 || Game.StartCell == null )
			return;
		
		int x = int.Parse(Game.CooUsed[Game.CooUsed.Count - 1][0].ToString());
		int y = int.Parse(Game.CooUsed[Game.CooUsed.Count - 1][1].ToString());
		
		Game.GameField[x,y].GetComponent<Cell>().right.color = Game.instance.Colors[Game.StartCell.Value];
		Game.GameField[x,y].GetComponent<Cell>().left.color = Game.instance.Colors[Game.StartCell.Value];
		Game.GameField[x,y].GetComponent<Cell>().down.color = Game.instance.Colors[Game.StartCell.Value];
		Game.GameField[x,y].GetComponent<Cell>().up.color = Game.instance.Colors[Game.StartCell.Value];
				
		if( X == x )
		{
			if(Y > y)
			{
				Game.GameField[x,y].GetComponent<Cell>().right.gameObject.SetActive(true);	
			}
			else
			{
				Game.GameField[x,y].GetComponent<Cell>().left.gameObject.SetActive(true);	
			}
		}
		else
		{
			if(X > x)
			{
				Game.GameField[x,y].GetComponent<Cell>().down.gameObject.SetActive(true);	
			}
			else
			{
				Game.GameField[x,y].GetComponent<Cell>().up.gameObject.SetActive(true);	
			}
		}
	}
}
