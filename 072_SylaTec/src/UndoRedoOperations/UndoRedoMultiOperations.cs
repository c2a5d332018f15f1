/*
 * Groups several undo/redo operations into one step: Redo replays them in list order, Undo replays
 * them in reverse, and Destory tears each one down. Every child call is wrapped on its own, so an
 * exception is logged and the remaining children still run, which can leave the group partly
 * applied.
 */
using Autofac;
using PriviZo.UndoRedo;
using GalroRo;
using System;
using System.Collections.Generic;

namespace SylaTec.UndoRedoOperations
{
    public class UndoRedoMultiOperations : UndoRedoOperation
    {
        private List<UndoRedoOperation> listOperations = new List<UndoRedoOperation>();

        /// <summary>
        /// Children are copied into a separate list, so later changes to the caller's list don't
        /// affect the group; null or empty input yields an empty group.
        /// </summary>
        public UndoRedoMultiOperations(List<UndoRedoOperation> listOperations)
        {
            if (listOperations != null && listOperations.Count > 0)
            {
                this.listOperations.AddRange(listOperations);
            }
        }

        /// <summary>
        /// Returns the internal list itself, so edits made through it change what Redo and Undo
        /// replay.
        /// </summary>
        public List<UndoRedoOperation> Operations
        {
            get
            {
                return listOperations;
            }
        }

        public override void Destory()
        {
            if (listOperations != null && listOperations.Count > 0)
            {
                for (int i = 0; i < listOperations.Count; i++)
                {
                    try
                    {
                        if (listOperations[i] != null)
                        {
                            listOperations[i].Destory();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }
                }
            }
        }

        public override void Redo()
        {
            if (listOperations != null && listOperations.Count > 0)
            {
                for (int i = 0; i < listOperations.Count; i++)
                {
                    try
                    {
                        // Null children are skipped rather than ending the loop.
                        if (listOperations[i] != null)
                        {
                            listOperations[i].Redo();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Undo runs in the reverse order of Redo.
        /// </summary>
        public override void Undo()
        {
            if (listOperations != null && listOperations.Count > 0)
            {
                // Example: children A, B, C redo as A, B, C and undo as C, B, A, so each child is
                // undone against the state it produced.
                for (int i = listOperations.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        if (listOperations[i] != null)
                        {
                            listOperations[i].Undo();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }
                }
            }
        }
    }
}
