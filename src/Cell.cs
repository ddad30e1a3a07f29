/*
 * One tile of a grid puzzle that shows a road piece and a coloured block. Its road type picks,
 * through the offset tables, the two neighbours it connects to. Dragging any tile moves every tile
 * of the same colour: OnBeginDrag reparents them, and OnDrag applies the pointer delta one axis at
 * a time and undoes a step that overlaps another colour's road or leaves the grid. OnEndDrag
 * restores the parents and asks game to shift the colour by the rounded grid offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Cell : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public enum Road {
		H,
		V,
		LD,
		LU,
		RD,
		RU,
		Empty = 6
	};
	
	public RectTransform rectTransform;
	public Image road;
	public Image culDeSacSprite;
	public Image bloc;
	public DudeWalk dudewalk;
	
	public Color[] colors;
	
	public int x;
	public int y;
	
	public Game game;
	
	/// <summary>
	/// Indexed by road value, these hold the offsets to the two linked cells: H links x-1 and x+1,
	/// V links y-1 and y+1, and Empty uses 100.
	/// </summary>
	int[] 	x1 = { -1, 0, -1, -1,  1,  1, 100 },
			y1 = {  0,-1,  0,  0,  0,  0, 100 },
			x2 = {  1, 0,  0,  0,  0,  0, 100 },
			y2 = {  0, 1, -1,  1, -1,  1, 100 };
			
	bool culDeSac_ = false;
	bool dude_ = false;

	int color_ = -1;
	Road r_ = Road.Empty;
	
	public bool culDeSac {
		get {
			return culDeSac_;
		}
		set {
			culDeSac_ = value;
			culDeSacSprite.enabled = value;
			dudewalk.gameObject.SetActive(value);
		}
	}
	
	public bool dude
	{
		get {
			return dude_;
		}
		
		set {
			dude_ = value;
			if (value)
				culDeSacSprite.enabled = false;
			dudewalk.gameObject.SetActive(value);
		}
	}
	
	public int color {
		get {
			return color_;
		}
		
		set {
			color_ = value;
			// -1 means no colour; otherwise the tint wraps, so with 4 colours, colour 5 uses
			// colors[1].
			if (value == -1)
				return;
			bloc.color = colors[value % colors.Length];
		}
	}
	
	public Road r {
		get {
			return r_;
		}
		set {
			r_ = value;
			// An empty cell hides its block and road and lets pointer events pass through.
			bool road_sprite = value != Road.Empty;
			bloc.enabled = road_sprite;
			road.enabled = road_sprite;
			canvasGroup.blocksRaycasts = road_sprite;
			if (value != Road.Empty)
				road.sprite = roads[(int)value];
		}
	}
	
	public Sprite[] roads;
	
	public Sprite[] roads_End;
	
	/// <summary>
	/// With exactly one link, shows the end sprite facing it: 0 for y-1, 1 for y+1, 2 for x-1 and 3
	/// for x+1. It returns false for zero or two links.
	/// </summary>
	public bool EndRoad()
	{
		Cell l1 = link1;
		Cell l2 = link2;
		if (l1 == null)
		{
			l1 = link2;
			l2 = null;
		}
		if (l2 != null) return false;
		if (l1 == null) return false;
		
		if (l1.x == x)
		{
			road.sprite = roads_End[l1.y == y-1 ? 0 : 1];
		}
		else
		{
			road.sprite = roads_End[l1.x == x-1 ? 2 : 3];
		}
		return true;
	}
	
	public Cell link1 {
		get {
			return game[x+x1[(int)r], y+y1[(int)r]];
		}
	}
	
	public Cell link2 {
		get {
			return game[x+x2[(int)r], y+y2[(int)r]];
		}
	}

	public bool islinkedTo(Cell c)
	{
		return c == link1 || c == link2;
	}

	/// <summary>
	/// True when the target is inside the grid and either holds no cell or holds one of the same
	/// colour.
	/// </summary>
	public bool canMove(int dx, int dy)
	{
		Cell c = game[x+dx, y+dy];
		return x+dx >= 0 && y+dy >= 0 && x+dx < game.sizeX && y+dy < game.sizeY && (c == null || c.color == color);
	}
	
	/// <summary>
	/// Partial Fisher–Yates shuffle that yields each of the six road pieces once, in random order.
	/// </summary>
	public static IEnumerator<Road> ieRandRoads() {
		Road[] rs = new Road[] { Road.H, Road.V,
									Road.LD, Road.LU,
									Road.RD, Road.RU };
		
		for (int i = 0; i < rs.Length; i++)
		{
			int j = UnityEngine.Random.Range(i, rs.Length);
			Road tmp = rs[i];
			rs[i] = rs[j];
			yield return rs[i];
			rs[j] = tmp;
		}
	}
	
	CanvasGroup canvasGroup_;
	
	/// <summary>
	/// Created on first access, so reading this property adds a CanvasGroup to the object.
	/// </summary>
	public CanvasGroup canvasGroup
	{
		get
		{
			if (canvasGroup_ == null)
			{
				canvasGroup_ = gameObject.AddComponent<CanvasGroup>();
				canvasGroup_.blocksRaycasts = true;
			}
			return canvasGroup_;
		}
	}
	
	Canvas canvas_;
	
	public Canvas canvas
	{
		get
		{
			if (canvas_ == null)
			{
				canvas_ = GetComponentInParent<Canvas>();
			}
			return canvas_;
		}
	}

	public Transform draganddropRoot;
	Vector2 offsetMinInitial;
	Vector2 offsetMaxInitial;
	Transform origTransform;
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		SoundEventManager.I.PlayMulti(game.OnBeginDragSFX, 0);
		foreach (Cell c in game.cells)
		{
			if (c.color != color)
				continue;
			
			c.origTransform = c.transform.parent;
			c.offsetMaxInitial = c.rectTransform.offsetMax;
			c.offsetMinInitial = c.rectTransform.offsetMin;
			c.transform.SetParent(c.draganddropRoot);
			c.canvasGroup.blocksRaycasts = false;
		}
	}
	
	/// <summary>
	/// Two passes over the colour: the first shifts each tile and flags any overlap or out-of-grid
	/// position. The second restores every tile on a flag, or otherwise commits the new offsets.
	/// </summary>
	void dragPart(Vector2 d)
	{
		bool overbloc = false;
		
		foreach (Cell c in game.cells)
		{
			if (c.color != color)
				continue;
			
			c.offsetMaxInitial = c.rectTransform.offsetMax;
			c.offsetMinInitial = c.rectTransform.offsetMin;

			c.rectTransform.offsetMin += d;
			c.rectTransform.offsetMax += d;
			
			if (c.OverAnotherColor || c.px < 0 || c.py < 0 || c.px >= game.sizeX || c.py >= game.sizeY)
			{
				overbloc = true;
			}
		}
		
		foreach (Cell c in game.cells)
		{
			if (c.color != color)
				continue;
			
			if (overbloc)
			{
				c.rectTransform.offsetMin = c.offsetMinInitial;
				c.rectTransform.offsetMax = c.offsetMaxInitial;
			} else {
				c.offsetMinInitial = c.rectTransform.offsetMin;
				c.offsetMaxInitial = c.rectTransform.offsetMax;
			}
		}
	}
	
	
	public void OnDrag(PointerEventData eventData)
	{
		// Dividing by the canvas scale factor turns screen pixels into canvas units.
		Vector2 d = eventData.delta / canvas.scaleFactor;
		
		// Vertical then horizontal, so a blocked axis doesn't stop sliding along the other.
		dragPart(new Vector2(0,d.y));
		dragPart(new Vector2(d.x,0));
	}
	
	bool OverAnotherColor
	{
		get {
			for (int x = pxFloor; x <= pxCeil; x++)
			{
				for (int y = pyFloor; y <= pyCeil; y++)
				{
					Cell c = game[x,y];
					if (c != null)
						if (c.color != color)
							if (c.r != Road.Empty)
								return true;
				}
			}
			return false;
		}
	}
	
	
	/// <summary>
	/// With margin 0.1, a tile at 2.05 cells spans floor(2.15)=2 to ceil(1.95)=2, so it checks one
	/// column; at 2.5 it spans 2 to 3.
	/// </summary>
	int pxCeil
	{
		get
		{
			float sx = game.me.rect.size.x / game.sizeX;
			return Mathf.CeilToInt(rectTransform.offsetMin.x / sx - margin);
		}
	}
	int pxFloor
	{
		get
		{
			float sx = game.me.rect.size.x / game.sizeX;
			return Mathf.FloorToInt(rectTransform.offsetMin.x / sx + margin);
		}
	}
	
	int pyCeil
	{
		get
		{
			float sy = game.me.rect.size.y / game.sizeY;
			return Mathf.CeilToInt(rectTransform.offsetMin.y / sy -margin);
		}
	}
	
	int pyFloor
	{
		get
		{
			float sy = game.me.rect.size.y / game.sizeY;
			return Mathf.FloorToInt(rectTransform.offsetMin.y / sy + margin);
		}
	}
	
	int py
	{
		get
		{
			float sy = game.me.rect.size.y / game.sizeY;
			return Mathf.RoundToInt(rectTransform.offsetMin.y / sy);
		}
	}
	int px
	{
		get
		{
			float sx = game.me.rect.size.x / game.sizeX;
			return Mathf.RoundToInt(rectTransform.offsetMin.x / sx);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		foreach (Cell c in game.cells) {
			
			if (c.color != color)
				continue;
			
			c.transform.SetParent(c.origTransform);
			c.canvasGroup.blocksRaycasts = true;
		}
		
		// With cell width 100 and offsetMin.x 230, px is 2, so the move offset is 2 minus x.
		if (game.canMoveColor(color, px - x, py - y))
		{
			game.moveColor(color, px - x, py - y);
		}
		
		game.endDrag();
		SoundEventManager.I.PlayMulti(game.OnEndDragSFX, 0);
	}
	
	float margin = 0.1f;
}
