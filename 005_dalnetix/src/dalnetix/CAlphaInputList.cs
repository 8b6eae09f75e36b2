/*
 * Keeps the input fields of one popup in creation order and moves keyboard focus among them. Each
 * field gets its list index as its key and reports back here. Navigation commands arrive with that
 * key through onKeyboardCmd. Value changes come in through onValueChanged and go on to the one
 * optional callback set with _onChange.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace dalnetix
{
    public class CAlphaInputList : IAlphaFieldContainer
    {
        public delegate void dlgOnChange();

        /// <summary>
        /// A field's index in this list equals its key, because keys are taken from Count just
        /// before adding and nothing is ever removed.
        /// </summary>
        private List<CAlphaPopupField> fieldList;
        private Canvas myParent;

        private dlgOnChange myOnChange = null;
        public dlgOnChange _onChange
        {
            set
            {
                myOnChange = value;
            }
        }

        public CAlphaInputList(Canvas _parent)
        {
            myParent = _parent;
            fieldList = new List<CAlphaPopupField>();
        }

        /// <summary>
        /// Empties the list, sets it to null and drops the callback, so this is the last call to
        /// make on the instance.
        /// </summary>
        public void clear()
        {
            fieldList.Clear();
            fieldList = null;
            myOnChange = null;
        }

        public void setFocus()
        {
            if (fieldList.Count > 0)
            {
                CTastatur._item._focus = fieldList[0];
            }
        }

        public CAlphaPopupField createInputField(CAlphaPopupFieldData _data)
        {
            try
            {
                // The key is taken before run, and the field is added only after run returns. If
                // run throws, the error is logged, the field is left out, null is returned and the
                // next field reuses the same key.
                int nextKey = fieldList.Count;
                CAlphaPopupField newAlphafield = new CAlphaPopupField(_data, this, nextKey);
                newAlphafield.run(myParent);
                fieldList.Add(newAlphafield);
                return newAlphafield;
            }
            catch (Exception exc)
            {
                CLog.logError(GetType().FullName, exc);
            }
            return null;
        }

        public void onValueChanged()
        {
            if (myOnChange != null)
            {
                myOnChange();
            }
        }

        public void onKeyboardCmd(int _cmd, int _key)
        {
            // Any other command is ignored here.
            switch (_cmd)
            {
                case 905:   //change left
                    onPrevField(_key);
                    break;
                case 906:   //change right
                    onNextField(_key);
                    break;
                case 909:   //tab
                    onNextField(_key);
                    break;
            }
        }

        /// <summary>
        /// Wraps at the end: with three fields, key 0 moves to 1 and key 2 moves back to 0.
        /// </summary>
        private void onNextField(int _key)
        {
            if (_key < (fieldList.Count - 1))
            {
                CTastatur._item._focus = fieldList[_key + 1];
            }
            else
            {
                CTastatur._item._focus = fieldList[0];
            }
        }

        /// <summary>
        /// Wraps at the start: key 0 moves to the last field.
        /// </summary>
        private void onPrevField(int _key)
        {
            if (_key > 0)
            {
                CTastatur._item._focus = fieldList[_key - 1];
            }
            else
            {
                CTastatur._item._focus = fieldList[fieldList.Count - 1];
            }
        }
    }
}
