/*
 * After an undo or redo it refreshes the affected items and reselects them. EnterControl
 * subscribes to the UndoRedoManager completion events and ExitControl removes the same handlers,
 * so the two calls are meant to be paired. A handler acts only when the event's stack maps to a
 * FileInstance. It flattens the operations, refreshes each item that a modify operation touches,
 * and passes the item operations to UpdateUndoRedoItemSelction. That method selects their
 * undo-side or redo-side items through the ItemSelection resolved from the container.
 */
using System.Collections;
using System.Collections.Generic;
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form;
using PriviZo.UndoRedo;
using GalroRo;
using SylaTec;
using PriviZo.WordCloud;
using SylaTec.UndoRedoOperations;
using UnityEngine;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.ShapeComponent;

namespace EltaTix
{
    public class StateControlBase
	{
		public virtual void EnterControl() {
			UndoRedoManager.Instance.OnRedoCompeleted += Instance_OnRedoCompeleted;
			UndoRedoManager.Instance.OnUndoCompeleted += Instance_OnUndoCompeleted;
		}
		public virtual void ExitControl() {
			UndoRedoManager.Instance.OnRedoCompeleted -= Instance_OnRedoCompeleted;
			UndoRedoManager.Instance.OnUndoCompeleted -= Instance_OnUndoCompeleted;
		}

		private void Instance_OnUndoCompeleted (object sender, UndoEventArgs e)
		{
			var o = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
			if (o is FileInstance)
			{
				if (e != null)
				{
					List<IUndoRedoItemOperation> editOps = null;
					// Flattened list: a multi-operation adds its children, any other operation
					// adds itself. Deeper nesting is not unpacked.
					List<UndoRedoOperation> doum = new List<UndoRedoOperation>();
					for (int j = 0; j < e.Operations.Count; j++)
					{
						if (e.Operations[j] is UndoRedoMultiOperations)
						{
							UndoRedoMultiOperations op = e.Operations[j] as UndoRedoMultiOperations;
							if (op != null && op.Operations != null)
							{
								foreach (var sub in op.Operations)
								{
									doum.Add(sub);
								}
							}
						} else
						{
							doum.Add(e.Operations[j]);
						}
					}
					for (int j = 0; j < doum.Count; j++)
					{
						if (doum[j] is UndoRedoItemModify)
						{
							UndoRedoRefreshItem((doum[j] as UndoRedoItemModify).ItemInstance);
						}
						// This check is separate from the one above, so an operation that is both
						// a modify and an item operation is refreshed and also collected.
						if (doum[j] is IUndoRedoItemOperation)
						{
							if (editOps == null)
							{
								editOps = new List<IUndoRedoItemOperation>();
							}
							editOps.Add(doum[j] as IUndoRedoItemOperation);
						}
					}
					UpdateUndoRedoItemSelction(editOps, true);
				}
			}
		}
		/// <summary>
		/// Same steps as the undo handler. Only the last call differs: it passes false, so
		/// RedoEditItems are selected.
		/// </summary>
		private void Instance_OnRedoCompeleted (object sender, RedoEventArgs e)
		{
			var o = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
			if (o is FileInstance)
			{
				if (e != null)
				{
					List<IUndoRedoItemOperation> editOps = null;
					List<UndoRedoOperation> doum  = new List<UndoRedoOperation>();
					for (int j = 0; j < e.Operations.Count; j++)
					{
						if (e.Operations[j] is UndoRedoMultiOperations)
						{
							UndoRedoMultiOperations op = e.Operations[j] as UndoRedoMultiOperations;
							if (op != null && op.Operations != null)
							{
								foreach (var sub in op.Operations)
								{
									doum.Add(sub);
								}
							}
						} else
						{
							doum.Add(e.Operations[j]);
						}
					}
					for (int j = 0; j < doum.Count; j++)
					{
						if (doum[j] is UndoRedoItemModify)
						{
							UndoRedoRefreshItem((doum[j] as UndoRedoItemModify).ItemInstance);
						}
						if (doum[j] is IUndoRedoItemOperation)
						{
							if (editOps == null)
							{
								editOps = new List<IUndoRedoItemOperation>();
							}
							editOps.Add(doum[j] as IUndoRedoItemOperation);
						}
					}
					UpdateUndoRedoItemSelction(editOps, false);
				}
			}
		}
		void UndoRedoRefreshItem(BaseInstance itemInstance) {
			if (itemInstance != null)
			{
				if (Text3DInputUtility.Instance.isFocus)
				{
					Text3DInputUtility.Instance.input.DeactivateInputField();
				}
				if (itemInstance is ItemFormComp)
				{
					ItemFormComp form = itemInstance as ItemFormComp;
					if (form.itemDataForm.IsRealItem)
					{
						// The anchored 3D position is saved and written back after RefreshSize.
						// This keeps the form in place while it is resized with its current
						// sizeDelta.
						var tran = form.Root.transform as RectTransform;
						Vector3 tempPos = tran.anchoredPosition3D;
						FormDisplayManager.Instance.RefreshSize(form, tran.sizeDelta,true);
						tran.anchoredPosition3D = tempPos;
					}
				}
				else if (itemInstance is ItemText)
				{
					ItemText t = itemInstance as ItemText;
					t.UpdateText(false);
				}
				else if (itemInstance is ItemShape2D)
				{
					ItemShape2D t = itemInstance as ItemShape2D;
					t.Fresh(false);
				} else if (itemInstance is ItemWordCloud) {
					ItemWordCloud t = itemInstance as ItemWordCloud;
					t.RefreshTransfrom();
				}
			}
		}

		void UpdateUndoRedoItemSelction(List<IUndoRedoItemOperation> operations , bool isUndo) {
			// A null or empty list leaves the selection as it is.
			if (operations != null && operations.Count > 0) {
				List<BaseInstance> list = new List<BaseInstance> ();
				for (int i = 0; i < operations.Count; i++) {
					List<BaseInstance> currenItems;
					if (isUndo) {
						currenItems = operations [i].UndoEditItems;
					} else {
						currenItems = operations [i].RedoEditItems;
					}
					if (currenItems != null && currenItems.Count > 0) {
						if (FileManager.Instance.CurrentFile != null)
						{
							for (int j = 0; j < currenItems.Count; j++)
							{
								// The operation's whole item list is added once for each of its
								// items found on the current page. If two of three items are on
								// the page, all three are added twice.
								if (FileManager.Instance.ContainItem(FileManager.Instance.CurrentFile.CurrentPage, currenItems[j]))
								{
									list.AddRange(currenItems);
								}
							}
						}
					}
				}
				// This runs even when no item matched, and then it selects an empty list.
				DependencyInjection.Container.Resolve<ItemSelection> ().Select (list);
			}
		}
    }
}
