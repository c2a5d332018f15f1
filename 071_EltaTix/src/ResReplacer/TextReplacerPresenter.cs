/*
 * Presenter that wires a find-and-replace view to its model. Initialize subscribes to the view's
 * button and input events and to the model's search-content event, then disables all three action
 * buttons until search text is typed. Each button handler reads the current fields from the view
 * and forwards them to the model. Close detaches the view handlers, closes the view and drops the
 * reference, so later calls do nothing. Initialize must run before any event can reach these
 * handlers.
 */
using System;

namespace EltaTix.ResReplacer
{
    public class TextReplacerPresenter : ITextReplacerPresenter
    {
        private ITextReplacerView _textReplacerView = null;
        private ITextReplacerModel _textReplacerModel = null;
        /// <summary>
        /// Either argument may be null; each half of the wiring is skipped for a null partner.
        /// </summary>
        public void Initialize(ITextReplacerView view, ITextReplacerModel model)
        {
            _textReplacerView = view;
            _textReplacerModel = model;
            if (null != _textReplacerView)
            {
                _textReplacerView.OnReplaceAllButtonClickEvent += ReplaceAll;
                _textReplacerView.OnSearchButtonClickEvent += SearchNext;
                _textReplacerView.OnReplaceButtonClickEvent += Replace;
                _textReplacerView.OnCloseButtonClickEvent += Close;
                _textReplacerView.OnSearchValueChangedEvent += OnSearchInputChanged;

                _textReplacerView.SearchButtonEnabled = false;
                _textReplacerView.ReplaceAllButtonEnabled = false;
                _textReplacerView.ReplaceButtonEnabled = false;
            }

            if(null != _textReplacerModel)
            {
                _textReplacerModel.OnSearchContentChangedEvent += OnSearchContentChanged;
            }
        }
        private void Close()
        {
            if (null != _textReplacerView)
            {
                _textReplacerView.OnReplaceAllButtonClickEvent -= ReplaceAll;
                _textReplacerView.OnSearchButtonClickEvent -= SearchNext;
                _textReplacerView.OnReplaceButtonClickEvent -= Replace;
                _textReplacerView.OnCloseButtonClickEvent -= Close;
                _textReplacerView.OnSearchValueChangedEvent -= OnSearchInputChanged;

                // The view is closed after unsubscribing, and nulling the field makes Replace,
                // ReplaceAll, SearchNext and the input handler inert afterwards.
                _textReplacerView.Close();
                _textReplacerView = null;
            }
        }
        private void Replace()
        {
            if (null != _textReplacerView && null != _textReplacerModel)
            {
                // Only the replacement text is passed here, unlike ReplaceAll, which also passes
                // the search text.
                _textReplacerModel.Replace(_textReplacerView.ReplaceContent);
            }
        }
        private void ReplaceAll()
        {
            if (null != _textReplacerView && null != _textReplacerModel)
            {
                _textReplacerModel.ReplaceAll(_textReplacerView.SearchContent, _textReplacerView.ReplaceContent);
            }
        }
        private void SearchNext()
        {
            if (null != _textReplacerView && null != _textReplacerModel)
            {
                _textReplacerModel.SearchNext(_textReplacerView.SearchContent);
            }
        }
        private void OnSearchInputChanged(string content)
        {
            if (null != _textReplacerView)
            {
                // All three buttons share one state: disabled for null or "" input, enabled for
                // any non-empty text, including text made only of whitespace.
                if (string.IsNullOrEmpty(content))
                {
                    _textReplacerView.SearchButtonEnabled = false;
                    _textReplacerView.ReplaceAllButtonEnabled = false;
                    _textReplacerView.ReplaceButtonEnabled = false;
                }
                else
                {
                    _textReplacerView.SearchButtonEnabled = true;
                    _textReplacerView.ReplaceAllButtonEnabled = true;
                    _textReplacerView.ReplaceButtonEnabled = true;
                }
            }
        }
        private void OnSearchContentChanged(string content)
        {
            if (null != _textReplacerView)
            {
                // Pushes text coming from the model back into the view's search field.
                _textReplacerView.SearchContent = content;
            }
        }
    }
}
