using UnityEngine;
using System;
using System.Collections;	// ArrayList

public class MessageText
{
	/// <summary>
	/// Bit flags: Parse puts the size from bit 3 upward and the bold or italic style in the low
	/// three bits.
	/// </summary>
	public byte attr;
	public string letter = string.Empty;
	public Color color = Color.white;
}

public class TextDraw
{
	private byte[] FontSize = {
		0, 1, 2, 3
	};
	
	private char[] ML_DELIMITER = {'<'};
	private char[] ML_ENDDELIMITER = {'>'};
	private float a = 1.0f;
	private float r = 1.0f;
	private float g = 1.0f;
	private float b = 1.0f;
	private eFONTSIZE sz = eFONTSIZE.FS_LARGE;

	public ArrayList msgs = new ArrayList();
	public Font[] font;

	public TextDraw( string str, Font[] f, eFONTSIZE size, float rr, float gg, float bb, float aa) {

		a = aa;
		r = rr;
		g = gg;
		b = bb;
		font = f;
		sz = size;

		// 解析する
		Parse(str);

		// 内容に応じて描画
		foreach (MessageText m in msgs)
		{
			// 改行
			if ((m.attr & (int)eTEXTATTRIBUTE.TA_LINEFEED) == (int)eTEXTATTRIBUTE.TA_LINEFEED) {
				// A break ends the current row and opens a new one, where the text after the tag
				// follows. The flexible spaces center each row.
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
			}
			// 色をセットする
			GUI.color = new Color(m.color.r, m.color.g, m.color.b, m.color.a);
			// サイズをセットする
			GUI.skin.font = font[(int)sz];
			GUI.skin.label.clipping = TextClipping.Overflow;
			// ラベルを表示
			GUILayout.Label(m.letter);
		}

	}

	// パーサー
	private void Parse( string str ) {
		
		msgs.Clear();
		
		// Null or empty text yields no pieces, so nothing is drawn.
		if (str == null || str == string.Empty) {
			return;
		}
		
		// Text before the first '<' becomes its own piece: "Hi<BR>there" splits into "Hi" and
		// "BR>there".
		string[] tags = str.Split( ML_DELIMITER );
		foreach( string tag in tags ) {

			MessageText s = new MessageText();

			s.attr = 0;
			// Each piece starts with the constructor's size in the size bits and the default
			// color; only a FONT tag changes them.
			s.attr |= (byte)((int)sz << 3);

			int bb;
			Color col = new Color( r, g, b, a );
			s.color = col;

			int size = 1;
			
			string[] cmds = tag.Split( ML_ENDDELIMITER );
			if (cmds.Length == 1) {
				// 文字列が先に出てきた
				s.letter = cmds[0];
			} else {
				// タグから始まっていた
				// 属性を確認
				eMLCommand cmd = eMLCommand.MLCMD_NONE;
				string[] params1 = cmds[0].Split(new char[]{' '});
				
				foreach( string param in params1 ) {
					// An attribute is matched by its name, before '=': COLOR="#FF8000", SIZE="2".
					switch(param.Split('=')[0].ToUpper()) {
					case "BR":
						cmd = eMLCommand.MLCMD_LF;
						break;
					case "FONT":
						cmd = eMLCommand.MLCMD_FONT;
						break;
					case "COLOR":
						// Reads two hex digits each for red, green and blue after '#': "#FF8000"
						// gives 1.0, about 0.5 and 0.0, with alpha 1.
						int from = param.IndexOf('#') + 1;
						if (from > 0) {
							float rr = (float)Convert.ToInt32(param.Substring(from,2), 16) / 255;
							float gg = (float)Convert.ToInt32(param.Substring(from+2,2), 16) / 255;
							float bbb = (float)Convert.ToInt32(param.Substring(from+4,2), 16) / 255;
							col = new Color( rr, gg, bbb, 1.0f );
						}
						break;
					case "SIZE":
						// int.Parseで数値の文字列を抜き出して数値に変換
						int quote = param.IndexOf('"') + 1;
						if (quote > 0) {
							// Only the one character after the first quote is read, so SIZE="2"
							// gives 2.
							size = int.Parse(param.Substring(quote,1));
						}
						break;
					case "B":
						cmd = eMLCommand.MLCMD_BOLD;
						break;
					case "I":
						cmd = eMLCommand.MLCMD_ITALIC;
						break;
					}
				}

				// When a tag holds several of BR, FONT, B and I, the last one decides the command.
				// COLOR and SIZE only reach the piece when that command is FONT.
				switch(cmd) {
				case eMLCommand.MLCMD_LF:
					bb = ~(int)eTEXTATTRIBUTE.TAMASK_FEED;
					s.attr &= (byte)bb;
					s.attr |= (byte)eTEXTATTRIBUTE.TA_LINEFEED;
					break;
				case eMLCommand.MLCMD_FONT:
					s.color = col;
					bb = ~(int)eTEXTATTRIBUTE.TAMASK_SIZE;
					s.attr &= (byte)bb;
					s.attr |= (byte)(size<<3);
					break;
				case eMLCommand.MLCMD_BOLD:
					bb = ~0x007;
					s.attr &= (byte)bb;
					s.attr |= (byte)eTEXTATTRIBUTE.TA_BOLD;
					break;
				case eMLCommand.MLCMD_ITALIC:
					bb = ~0x007;
					s.attr &= (byte)bb;
					s.attr |= (byte)eTEXTATTRIBUTE.TA_ITALIC;
					break;
				}

				// Takes the text after the first '>'; any later '>' and the text after it are
				// dropped.
				s.letter = cmds[1];
			}

			msgs.Add(s);

		}	// split ends

	}
}
