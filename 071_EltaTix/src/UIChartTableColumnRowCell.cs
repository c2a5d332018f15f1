/*
 * Holds the column index, label Text and Toggle of one header cell; UIChartTableColumnRow sets its
 * letter and index and reads ColumnIndex when the toggle changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class UIChartTableColumnRowCell : MonoBehaviour
    {
        int _columnIndex;
        Text _text;
        Toggle _columnToggle;
        public int ColumnIndex
        {
            get { return _columnIndex; }
            set { _columnIndex = value; }
        }

        public Text Text
        {
            get
            {
                // Unity's bool test also treats a destroyed component as missing, so the getter
                // looks the Text up again in that case.
                if (!_text)
                {
                    _text = GetComponentInChildren<Text>();
                }
                return _text;
            }

            set
            {
                _text = value;
            }
        }

        public Toggle ColumnToggle
        {
            get
            {
                if (!_columnToggle)
                {
                    _columnToggle = GetComponent<Toggle>();
                }
                return _columnToggle;
            }

            set
            {
                _columnToggle = value;
            }
        }

        public void SetCellColumnIndex(int columnIndex)
        {
            _columnIndex = columnIndex;
        }

        void Awake()
        {
            _columnToggle = GetComponent<Toggle>();
            _text = GetComponentInChildren<Text>();
        }

        public void Init()
        {

        }
    }
}
