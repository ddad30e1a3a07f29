using System;
using UnityEngine;

public class ColorHsl
{
	public ColorHsl ()
	{
		_h = 0;
		_s = 0;
		_l = 0;
		_a = 1;
	}
	
	public ColorHsl (int _h, float _s, float _l) {
		this._h = _h;
		this._s = _s;
		this._l = _l;
		_a = 1;
	}
	
	public ColorHsl (int _h, float _s, float _l, float _a) : this(_h, _s, _l) {
		this._a = _a;
	}
	
	public ColorHsl (ColorHsl c) {
		_h = c._h;
		_s = c._s;
		_l = c._l;
		_a = c._a;
	}
	
	int _h;
	float _s;
	float _l;
	float _a;
	
	/// <summary>
	/// Converts the color from a rgb space to a hsl space
	/// </summary>
	/// <param name="c">
	/// This is the color in rgb space.The rgb values are supposed to range from 0.0 to 1.0 
	/// </param>
	/// <returns>
	/// This is the color in hsl space, where the hue value ranges from 0 to 360 and
	/// the saturation and lightness values ranging from 0.0 to 1.0
	/// </returns>
	public ColorHsl (Color c) {
		//initialize the alpha value
		_a = c.a;
		
		// The array order does not matter here, since it only feeds Max and Min.
		float[] rgb = new float[]{ c.r, c.b, c.g};
		//we find the max and min elements of rgb
		float max = Mathf.Max(rgb);
		float min = Mathf.Min(rgb);
		
		// diff denotes the difference between max and min
		float diff = max - min;
		// sum denotes the sum of max and min
		float sum = (max + min);
		// offset denotes the offset of the corresponding color with respect to min - in the angular space indicated by hue
		float hueOffset = 0.0f;
		
		//calculate the lightness value
		_l = sum/2.0f;
		
		//the max value now determines which offset to adopt; a gray has none
		if (diff == 0)
			hueOffset = 0.0f;
		else if (max == c.r)
			hueOffset = ((c.g - c.b) / diff) % 6.0f;
		else if (max == c.g)
			hueOffset = ((c.b - c.r) / diff) + 2.0f;
		else if (max == c.b)
			hueOffset = ((c.r - c.g) / diff) + 4.0f;
		
		// The red branch's % 6 can stay negative in C#, so it is wrapped here into [0,6).
		if (hueOffset < 0.0f)
			hueOffset += 6.0f;
		
		//initialize the hue value
		//our hue value ranges naturally from 0 to 360 - and this is the reason for the scaling up by 60 degress
		_h = (int)(60.0f * hueOffset);
		
		//initialize the saturation value
		if (diff == 0)
			_s = 0.0f;
		else			
			_s = diff/(1 - Mathf.Abs(2*_l - 1));
	}
	
	public int h {
		get { 
			return _h;
		}
		
		set { 
			// Hue is clamped to [0,360], not wrapped: 400 becomes 360.
			if (value > 360) value = 360;
			if (value < 0) value = 0;
			_h = value;
		}
	}
	
	public float s {
		get { 
			return _s;
		}
		
		set { 
			if (value > 1f) value = 1f;
			if (value < 0f) value = 0f;
			_s = value;
		}
	}

	public float l {
		get { 
			return _l;
		}
		
		set { 
			if (value > 1f) value = 1f;
			if (value < 0f) value = 0f;
			_l = value;
		}
	}
	
	public float a {
		get { 
			return _a;
		}
		
		set { 
			if (value > 1f) value = 1f;
			if (value < 0f) value = 0f;
			_a = value;
		}
	}
	
	/// <summary>
	/// Gets the RGB equivalent color
	/// </summary>
	/// <returns>
	/// The RGB color.
	/// </returns>
	public Color getRGBColor()
	{
		float chroma = _s * (1f - Mathf.Abs(2f * _l - 1f));
		float hueState = _h / 60f;
		// The second-largest channel. For h=90 the hue sector is 1.5, so this is
		// chroma*(1-|1.5-1|) = 0.5*chroma.
		float oddPower = chroma * (1 - Mathf.Abs(hueState % 2 - 1));
		
		float r = 0;
		float g = 0;
		float b = 0;
		
		if (hueState < 1) {
			r = chroma;
			g = oddPower;
		} else if (hueState < 2) {
			r = oddPower;
			g = chroma;
		} else if (hueState < 3) {
			g = chroma;
			b = oddPower;
		} else if (hueState < 4) {
			g = oddPower;
			b = chroma;
		} else if (hueState < 5) {
			r = oddPower;
			b = chroma;
		} else if (hueState <= 6) {
			r = chroma;
			b = oddPower;
		}
		
		float addValue = _l - 0.5f * chroma;
		
		return new Color(r + addValue, g + addValue, b + addValue, _a);
	}
	
	/// <summary>
	/// Good for debugging
	/// </summary>
	/// <returns>
	/// A <see cref="String"/>
	/// </returns>
	public override string ToString()
	{
		return String.Format("HSL({0:F3}, {1:F3}, {2:F3}, {3:F3})", _h, _s, _l, _a);
	}

}
