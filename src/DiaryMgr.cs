/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DiaryMgr : MonoBehaviour
{
}
