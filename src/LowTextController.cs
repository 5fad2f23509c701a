/*
 * Colours the letters of a UI Text through its mesh: letters at correction positions get
 * blue_color, letters at error positions get red_color, and the rest get white_color. Every frame,
 * Update rebuilds the letter map from the label's text, skipping rich-text tags, and nudges the
 * label colour so that ModifyMesh runs again. ModifyMesh then recolours six stream vertices per
 * letter and adds up the letter widths into symbols_width. Callers keep the position lists current
 * through the Add, Remove, UpdateAllErrorPositions and Purge methods, and the processing flag
 * makes ModifyMesh skip while error positions are being edited.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

#endregion

public class LowTextController : BaseMeshEffect
 {
     #region Properties

     public Dictionary<int, DC_TextTypingLetter> letters;
     public float symbols_width;

     #endregion

     #region Private Fields
     Text label;
     #endregion
     #region Processing Flags
     bool processing;
     #endregion
    
     #region Private Fields

    public List<SpellCheckErrorWord> words = new List<SpellCheckErrorWord>();

    /// <summary>
    /// Positions count visible letters only, matching the index that SetText gives each letter; a
    /// word adds one entry per letter, and duplicates are kept.
    /// </summary>
    public List<int> error_word_symbols_pos = new List<int>();
    public List<int> correction_word_symbols_pos = new List<int>();

    Color32 red_color = new Color32(Convert.ToByte(255), Convert.ToByte(50), Convert.ToByte(50), Convert.ToByte(255));
    Color32 white_color = new Color32(Convert.ToByte(159), Convert.ToByte(255), Convert.ToByte(255), Convert.ToByte(255));
    Color32 blue_color = new Color32(Convert.ToByte(82), Convert.ToByte(89), Convert.ToByte(255), Convert.ToByte(255));

    #endregion
     void Awake()
     {
         label = GetComponent<Text>();
     }

     public  void  SetText(string text)
   {
       DC_TextTypingLetter letter;
       letters = new Dictionary<int, DC_TextTypingLetter>();

       bool text_mode = true;
       // symbol_index counts only visible characters, while symbol_vertex_index counts every
       // character including tag characters, so in "a<b>c" the letter c gets index 1 and vertex
       // index 4.
       int symbol_index = -1;

       int symbol_vertex_index = -1;
       
       foreach (char ch in text)
       {
           symbol_vertex_index++;

           if (text_mode && ch == '<')
           {
               text_mode = false;
           }

           if (!text_mode && ch == '>')
           {
               text_mode = true;
               continue;
           }
           
           if (!text_mode)
               continue;
         
           // it is just a text symbol
           symbol_index++;

           letter = new DC_TextTypingLetter();
           letter.letter = ch;
           letter.index = symbol_index;
           letter.indexVertex = symbol_vertex_index;
           
           letters.Add(letter.index, letter);

       }

   }

     public void AddErrorWord(int position,int word_length)
     {
         processing = true;

         for(int i = 0;i < word_length;i++)
         {
             // For example, position 5 with length 3 adds 5, 6 and 7.
             error_word_symbols_pos.Add(position + i);
         }
         processing = false;
     }

     public void AddCorrectionWord(int position,int word_length)
     {
         for(int i = 0;i < word_length;i++)
         {
             correction_word_symbols_pos.Add(position + i);
         }
     }

     public void UpdateAllErrorPositions(int plus)
     {
         if(error_word_symbols_pos.Count > 0)
         {
             for(int i = 0; i < error_word_symbols_pos.Count; i++)
             {
                 // Shifts every error position, so 3 and 4 with plus -2 become 1 and 2; correction
                 // positions are left as they are.
                 error_word_symbols_pos[i] += plus;
             }
         }
     }

     public void RemoveErrorWord(int position, int word_length)
     {
         processing = true;

         for (int i = 0; i < word_length; i++)
         {
             int index = position + i;

             List<int> copy_list = new List<int>();


             // Keeps every entry other than index, so all duplicates of that position are removed.
             for(int j = 0;j < error_word_symbols_pos.Count;j++)
             {
                 int item = error_word_symbols_pos[j];

                 if (index != item)
                     copy_list.Add(item);
             }


             error_word_symbols_pos = copy_list;
         }
         processing = false;
   }

     public void Purge()
     {
         // Only error positions are cleared here; correction positions stay.
         error_word_symbols_pos = new List<int>();
     }

     public void RemoveCorrectionWord(int position, int word_length)
     {
        
         for (int i = 0; i < word_length; i++)
         {
           
             int index = position + i;

             correction_word_symbols_pos.RemoveAll(item => item == index);

            
         }

     }

     void Update()
     {
         SetText(label.text);

         if (letters == null || letters.Count == 0)
             return;
          
        Color32 color = label.color;
         // Assigning a different colour and then the original marks the graphic dirty, so the mesh
         // is rebuilt and ModifyMesh runs every frame.
         label.color = new Color32(); 
         label.color = color;
       
     }



     public override void ModifyMesh(VertexHelper vh)
     {
         if (!IsActive() || letters == null || processing)
             return;

       
         List<UIVertex> stream = new List<UIVertex>();
         vh.GetUIVertexStream(stream);
         
         int symbol_index = 0;
         symbols_width = 0;

         foreach (DC_TextTypingLetter letter in letters.Values)
         {
             // change color

             bool white = true;
             bool blue = false;

             // A correction position wins: a letter listed in both lists is drawn blue, and the
             // error list is not checked for it.
             foreach(int itemid in correction_word_symbols_pos)
             {
                 if (symbol_index == itemid)
                     blue = true;
             }

             if (!blue)
             {
                 foreach (int itemid in error_word_symbols_pos)
                 {

                     if (symbol_index == itemid)
                         white = false;
                 }


                 if (white)
                     ChangeVertexColor(letter.indexVertex * 6, stream, white_color);
                 else
                     ChangeVertexColor(letter.indexVertex * 6, stream, red_color);

             }
             else
             {
                 ChangeVertexColor(letter.indexVertex * 6, stream, blue_color);
             }

             float width = GetWidthOfSymbol(letter.indexVertex * 6, stream);
             symbols_width += width;
             symbol_index++;
         }

         vh.AddUIVertexTriangleStream(stream);
     }

     private float GetWidthOfSymbol(int start_vertex, List<UIVertex> vertexList)
     {
         if(vertexList.Count > start_vertex + 1)
         {
            // The width is the x distance between the quad's first two vertices, and it is 0 when
            // the stream is too short.
            return vertexList[start_vertex + 1].position.x - vertexList[start_vertex].position.x; 
         }

         return 0;
     }

     private void ChangeVertexColor(int start_vertex, List<UIVertex> vertexList, Color32 color)
     {
         var start = start_vertex;


         for(int i = start;i < start + 6; i++)
         {
             // Stops at the end of the stream, so letters beyond the generated geometry are left
             // uncoloured.
             if (i >= vertexList.Count)
                 break;
             
             UIVertex result = vertexList[i];
             result.color = color;
             vertexList[i] = result;
         }
     }
 }
