/*
 * Holds delimited text, loaded from a Resources TextAsset or a string and split into rows on
 * newlines. It returns cells by column and row as strings, ints, floats or vectors. Size X is the
 * first row's cell count and size Y the row count after trimming. GetString caches the split of
 * the last row read, so reading cell by cell along a row is cheaper than jumping between rows.
 * Missing cells read as null and unparsable ones as 0.
 */
using UnityEngine; 

public class ss_ParserCsv {
	private string[] m_text_nl = null; // 改行で区切る
	private string[] m_text_current = null; // 現在の列

	private int m_line_x = 0; // 行列 X方向 ( ,で区切られた１行の文字列数 )
	private int m_line_y = 0; // 行列 Y方向 ( 改行で区切られた文字列数
	private int m_line_y_current = 0; // 今見ている列番号

	//=== ===
	private char DIV_C = ','; // 分割するための記号 
	/// <summary>
	/// Set before loading, since size X is computed at load time with the current divider.
	/// </summary>
	public void ChangeDivideChar ( char div ) { 
		DIV_C = div; 
	} 

	//=== ===
	public bool ReadCsv ( string path ) {
		TextAsset file = Resources.Load( path ) as TextAsset; 
		if ( file ) {
			Setup( file.text ); 
			ss_u.PRINT( "x:" + m_line_x + " y:" + m_line_y + "  " + path ); 
			file = null; 
			return true; 
		} 
		return false; 
	} 
	public bool ReadString ( string text ) {
		if ( text != null ) { 
			Setup( text ); 
			return true; 
		} 
		return false; 
	} 
	private void Setup ( string text ) {
		if ( text != null ) { 
			// Splits on '\n' only, so CRLF text leaves a trailing '\r' on each row's last cell.
			m_text_nl = text.Split('\n'); 
			if ( m_text_nl.Length > 0 ) { 
				string[] cells = m_text_nl[0].Split(DIV_C); 
				m_line_x = cells.Length; 
			} 
			m_line_y = m_text_nl.Length; 
			// -1 marks that no row is cached, so the first GetString always splits.
			m_line_y_current = -1; 

			// 無効行を除去
			if ( m_line_y > 0 ) { 
				// A last row with no divider in a text of several columns, or an empty last row such
				// as the text after a final newline, is dropped from the count.
				string[] cells = m_text_nl[ m_line_y - 1 ].Split(DIV_C); 
				// "a,b\n1,2\n" splits into three rows with the last one empty, so size Y becomes
				// 2.
				if ( cells.Length <= 1 && ( m_line_x > 1 || cells[0].Trim().Length == 0 ) ) { 
					m_line_y --; 
				} 
			} 
		} 
	} 

	public void Reset () { 
		m_text_nl = null; 
		m_text_current = null; 
		m_line_x = 0; 
		m_line_y = 0; 
		m_line_y_current = -1; 
	} 

	//=== ===
	public int GetSizeX () { 
		return m_line_x; 
	} 
	public int GetSizeY () { 
		return m_line_y; 
	} 
	public string GetAllText () { 
		if ( m_text_nl != null ) return string.Join( "\n", m_text_nl ); 
		return null; 
	} 

	public string GetString ( int cx, int cy ) { 
		// Rows at or past size Y, including a dropped last row, read as null.
		if ( cy < m_line_y ) { // 行列外参照防止
			if ( cy != m_line_y_current ) { 
				m_text_current = m_text_nl[cy].Split(DIV_C); 
				m_line_y_current = cy; 
			} 
			// Rows shorter than size X return null for the missing columns.
			if ( cx < m_text_current.Length ) { 
				return m_text_current[cx]; 
			} 
		} 
		return null; 
	} 
	public int GetInt ( int cx, int cy ) { 
		string str = GetString( cx, cy ); 
		if ( str != null ) { 
			int num = 0; 
			// A failed parse returns 0, the same as a real 0.
			if ( int.TryParse( str, out num ) ) { 
				return num; 
			} 
		} 
		return 0; 
	} 
	public float GetFloat ( int cx, int cy ) { 
		string str = GetString( cx, cy ); 
		if ( str != null ) { 
			float num = 0; 
			// Parsing follows the current culture's number format, so the decimal separator
			// depends on the system locale.
			if ( float.TryParse( str, out num ) ) { 
				return num; 
			} 
		} 
		return 0; 
	} 
	public Vector2 GetVector2 ( int cx, int cy ) { 
		Vector2 v = Vector2.zero; 
		// Components come from consecutive columns starting at cx; missing ones read as 0.
		v.x = GetFloat( cx+0, cy ); 
		v.y = GetFloat( cx+1, cy ); 
		return v; 
	} 
	public Vector3 GetVector3 ( int cx, int cy ) { 
		Vector3 v = Vector3.zero; 
		v.x = GetFloat( cx+0, cy ); 
		v.y = GetFloat( cx+1, cy ); 
		v.z = GetFloat( cx+2, cy ); 
		return v; 
	}
} 
