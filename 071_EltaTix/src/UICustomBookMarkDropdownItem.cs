/*
 * Holds the RawImage, set in the inspector or through IconTexture, into which the bookmark
 * dropdown writes each row's icon texture.
 */
using SylaTec;
using GalroRo;
using UnityEngine;
using UnityEngine.UI;

public class UICustomBookMarkDropdownItem : MonoBehaviour
{
    [SerializeField]
    RawImage _iconImage;
    public RawImage IconTexture
    {
        get
        {
            return _iconImage;
        }
        set
        {
            _iconImage = value;
        }
    }

}
