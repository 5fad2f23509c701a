/*
 * Reveals a dialog line letter by letter by changing per-vertex alpha in the text mesh. SetText
 * maps every visible character, skipping rich-text tags, to its position in the source string and
 * sets a typing speed from the letter count and the sound length. Update advances a fractional
 * letter index with time, marks letters up to it as visible, and forces a mesh rebuild. ModifyMesh
 * then writes each letter's alpha into its six vertices. SpeechBreak pushes the index far past the
 * end, so the whole line shows on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[System.Serializable]
public class DC_TextTypingLetter {
	public int index;
	public int indexVertex;
	public char letter;
	public float value;
}

public class SynthTextTyping : BaseMeshEffect {
	public int speedTyping;
	public Dictionary<int, DC_TextTypingLetter> letters;
	public float curIndexLetter;
	public int curIndex;

	private Text label;

	private void Awake() {
		EventDispatcher.Add( EventName.SpeechBreak, SpeechBreak );
	}
	public void SetText( DC_SynthData data ) {
		UIDialogListItem uiItem = data.item.GetComponent<UIDialogListItem>();
		if( uiItem == null ) return;
		label = uiItem.labelText.skin.labels[0];
		letters = new Dictionary<int, DC_TextTypingLetter>();
		curIndexLetter = 0;
		// Characters from '<' through the matching '>' are skipped as letters but still counted in
		// vertexIndex. In "a<b>c", 'a' is letter 0 at vertex 0 and 'c' is letter 1 at vertex 4.
		bool addLetter = true;
		int letterIndex = -1;
		int vertexIndex = -1;
		foreach( char l in data.text ) {
			vertexIndex++;
			if( addLetter && l == '<' )
				addLetter = false;
			if( !addLetter && l == '>' ) {
				addLetter = true;
				continue;
			}
			if( !addLetter ) continue;
			letterIndex++;
			DC_TextTypingLetter letter = new DC_TextTypingLetter();
			letter.letter = l;
			letter.index = letterIndex;
			letter.indexVertex = vertexIndex;
			letters.Add( letter.index, letter );
		}
		curIndex = -1;
		// Gives letters per sound second times 55, and Update divides this by 60. With 30 letters
		// and 2 s, the speed is 825 and the reveal rate is 13.75 letters per second.
		speedTyping = (int)(letters.Count / data.soundLength * 55);
	}

	private void SpeechBreak() {
		curIndexLetter = 100000;
	}

	private void Update() {
		if( letters == null || letters.Count == 0 ) return;
		// Чтобы отработал "if (!IsActive() || vertexCount == 0)", так как почему-то работает только в этом случае
		Color32 tColor = label.color;
		// Setting a different colour and then restoring it marks the graphic's vertices dirty, so
		// ModifyMesh runs again this frame.
		label.color = new Color32();
		label.color = tColor;
		curIndexLetter += Time.deltaTime * speedTyping / 60;
		if( curIndex != (int)curIndexLetter ) {
			curIndex = (int)curIndexLetter;
			// The component turns itself off once the index passes the last letter. The loop below
			// still marks the remaining letters visible in this frame.
			if( curIndex >= letters.Count ) {
				enabled = false;
			}
		}
		if( letters == null ) return;
		foreach( DC_TextTypingLetter letter in letters.Values )
			if( letter.index <= curIndex )
				letter.value = 1;
	}

	public override void ModifyMesh( VertexHelper vh ) {
		if( !IsActive() || letters == null ) return;

		List<UIVertex> vertexes = new List<UIVertex>();
		vh.GetUIVertexStream( vertexes );

		foreach( DC_TextTypingLetter letter in letters.Values ) {
			// Assumes each character of the source string owns six vertices, two triangles, in the
			// vertex stream.
			int col = letter.indexVertex * 6;
			for( int cnt = col; cnt < col + 6; cnt++ ) {
				if( cnt >= vertexes.Count ) break;
				UIVertex vert = vertexes[cnt];
				// A letter value of 0 or 1 gives alpha 0 or 255, and the RGB values are kept.
				vert.color = new Color32( vert.color.r, vert.color.g, vert.color.b, Convert.ToByte( letter.value * 255 ) );
				vertexes[cnt] = vert;
			}
		}
		vh.Clear();
		vh.AddUIVertexTriangleStream( vertexes );
	}
}
