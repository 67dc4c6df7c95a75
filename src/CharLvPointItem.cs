/*
 * Holds inspector-assigned references for one character level-point row: an icon, labels for
 * level, name, current value, maximum level and price, and a price button.
 */
using UnityEngine;
using UnityEngine.UI; 
using TMPro; 

public class CharLvPointItem : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] Image imgIcon;
    [SerializeField] TextMeshProUGUI txtLevel;
    [SerializeField] TextMeshProUGUI txtName;
    [SerializeField] TextMeshProUGUI txtValueCur;
    [SerializeField] TextMeshProUGUI txtMaxLevel;
    [SerializeField] TextMeshProUGUI txtPrice;
    [SerializeField] ButtonIV btnPrice; 
} 
