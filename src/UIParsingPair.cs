/*
 * Holds the two labels that one parsing-pair row fills.
 */
using Caltevex;
using UnityEngine;

public class UIParsingPair : MonoBehaviour
{
  public UILabel labelText1;
  public UILabel labelText2;
}
