/*
 * Holds the parsed settings of one list level: prefix, suffix, number format, bullet character,
 * start value, bullet image name, and text and layout property objects. Plain fields back the
 * properties without checks; the two object properties are get-only and create their object on
 * first read.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 列表级别样式
    /// </summary>
	public class StyleTextListLevel
	{
        /// <summary>
        /// 是否为文本形式的序号
        /// </summary>
        private bool isTextNumber;

        /// <summary>
        /// 修饰符等级
        /// </summary>
		private string textLevel  ;
		public string TextLevel {
			get {
				return textLevel;
			}
			set {
				textLevel = value;
			}
		}

        /// <summary>
        /// 标记符
        /// </summary>
		public bool IsTextNumber {
			// Defaults to false; set to true when a number format is present, which separates
			// numbered levels from bullet levels.
			get {
				return isTextNumber;
			}
			set {
                isTextNumber = value;
			}
		}


        /// <summary>
        /// 列表后缀符
        /// </summary>
        private string styleNumSuffix;
        public string StyleNumSuffix
        {
            get
            {
                return styleNumSuffix;
            }
            set
            {
                styleNumSuffix = value;
            }
        }

        /// <summary>
        /// 列表前缀符
        /// </summary>
        private string styleNumPrefix;
        /// <summary>
        /// Prefix and suffix surround the generated number, so prefix "(", suffix ")" and number 3
        /// give "(3)".
        /// </summary>
        public string StyleNumPrefix
        {
            get
            {
                return styleNumPrefix;
            }
            set
            {
                styleNumPrefix = value;
            }
        }


        /// <summary>
        /// 列表编号样式
        /// </summary>
        private string styleNumFormat;
        /// <summary>
        /// In ODF a token such as "1", "a", "A", "i" or "I" naming the numbering sequence.
        /// </summary>
        public string StyleNumFormat
        {
            get
            {
                return styleNumFormat;
            }
            set
            {
                styleNumFormat = value;
            }
        }

        /// <summary>
        /// 该节点显示的编号
        /// </summary>
        private string textBulletChar;

        /// <summary>
        /// 文字bulletchar
        /// </summary>
		public string TextBulletChar {
			get {
				return textBulletChar;
			}
			set {
				textBulletChar = value;
			}
		}



		private int _startValue;
        /// <summary>
        /// 列表开始值
        /// </summary>
        /// <value>The start value.</value>
        public int StartValue
        {
            // An int, so an unset start value reads 0 rather than the ODF default of 1.
            get
            {
                return _startValue;
            }

            set
            {
                _startValue = value;
            }
        }

		private string _textListImageName;
		/// <summary>
		/// 文字列表图像名称
		/// </summary>
		/// <value>The name of the text list image.</value>
		public string TextListImageName {
			get {
				// Despite the name, AddListLevel fills it with the content of the level's
				// office:binary-data node.
				return _textListImageName;
			}
			set {
				_textListImageName = value;
			}
		}

        /// <summary>
        /// 当前级别下文本属性
        /// </summary>
        private StyleTextProperties textProperties;
        public StyleTextProperties TextProperties
        {
            get
            {
                // Created on first read and then reused, so every caller sees and edits the same
                // object; there is no setter to replace it.
                if (textProperties == null)
                {
                    textProperties = new StyleTextProperties();
                }
                return textProperties;
            }
        }

        private StyleListLevelProperties styleListLevelProperties;
        /// <summary>
        /// 当前级别下列表属性布局
        /// </summary>
        public StyleListLevelProperties StyleListLevelProperties
        {
            get
            {
                if (styleListLevelProperties == null)
                {
                    styleListLevelProperties = new StyleListLevelProperties();
                }
                return styleListLevelProperties;
            }
        }
	}
}
