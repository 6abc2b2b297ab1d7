/*
 * Base context for a layered field system. A public query, event or action gathers the contexts to
 * consult and runs across them; queries then combine, validate and cache the result. The
 * per-context side is the internal entry points. They push the asking context on a static stack
 * shared by every context, and keep a per-setting cache of the sources, listeners or performers
 * collected on first use. Subclasses plug in by overriding the Collect methods and the protected
 * GetData, OnEvent and PerformAction hooks. Clear drops every cache when what those would return
 * changes.
 */
using System.Collections.Generic;
using Utility.Events;

namespace Utility.DataSystem
{
    public abstract class DataFieldContext : IDataFieldContext, ISubContextsOwner, IFieldSource, IFieldEventListener, IFieldActionPerformer
    {
        public virtual int ContextFlag => 0;
        /// <summary>
        /// Turning this off makes TryGetCachedValue always miss and CacheFieldValue do nothing, so
        /// every query recomputes.
        /// </summary>
        public virtual bool EnableValueCaching => true;

        public virtual string Name => GetType().Name;

        /// <summary>
        /// Needed whenever sources, listeners, performers or the data they return change, because
        /// every cache here is keyed only by setting and never expires on its own.
        /// </summary>
        public void Clear()
        {
            ClearCache_FieldSources();
            ClearCache_EventListener();
            ClearCache_ActionPerformers();
            ClearCache_Values();
        }

        #region Subcontexts
        protected virtual void GetSubContexts(FieldContexts contexts) { }
        void ISubContextsOwner.GetSubContexts(FieldContexts contexts) => GetSubContexts(contexts);
        #endregion

        /// <summary>
        /// The base set is this context plus the shared stack of source contexts pushed by
        /// in-progress internal calls. The query, event and action overloads below all funnel here
        /// with flag 0, so overriding this one changes all three unless they are overridden too.
        /// </summary>
        protected virtual void CollectContexts(int contextFlag, FieldContexts contexts)
        {
            contexts.Add(this);
            contexts.Add(contextStack);
        }
        protected virtual void CollectContexts(FieldQuery query, FieldContexts contexts)
        {
            CollectContexts(0, contexts);
        }
        protected virtual void CollectContexts(FieldEvent e, FieldContexts contexts)
        {
            CollectContexts(0, contexts);
        }
        protected virtual void CollectContexts(FieldAction a, FieldContexts contexts)
        {
            CollectContexts(0, contexts);
        }

        /// <summary>
        /// One entry per setting, built on the first internal query for it. A null value records
        /// that nothing was collected, so later queries go straight to default.
        /// </summary>
        protected Dictionary<DataFieldSetting, FieldSources> cache_fieldSources
            = new Dictionary<DataFieldSetting, FieldSources>();
        /// <summary>
        /// The default lists only this context, whose answer comes from the protected GetData hook;
        /// subclasses add more sources.
        /// </summary>
        protected virtual void CollectFieldSources(FieldSources sources)
        {
            sources.Add(this);
        }
        /// <summary>
        /// Disposes each cached collection before dropping it; null entries are skipped.
        /// </summary>
        public void ClearCache_FieldSources()
        {
            foreach (var sources in cache_fieldSources.Values)
            {
                sources?.Dispose();
            }
            cache_fieldSources.Clear();
        }

        /// <summary>
        /// Returns this context's own contribution to a query started elsewhere. It is cached apart
        /// from the final result, in the local value cache.
        /// </summary>
        DataValue IDataFieldContext.QueryField_Internal(FieldQuery fieldQuery)
        {
            //query local检验
            if (fieldQuery.Setting.IsContextLocal && fieldQuery.SourceContext != this)
                return default(DataValue);

            var fieldDebugMsg = FieldCenter.GetDebugMsg(fieldQuery);

            // Pushed before any source runs so sources and nested queries can see who asked; the
            // matching Pop runs at the end on both the cached and the computed path.
            contextStack.Push(fieldQuery.SourceContext);
            //try cached value
            if (!TryGetCachedValue(fieldQuery, true, out var value))
            {
                //計算FieldSrouces
                if (cache_fieldSources.TryGetValue(fieldQuery.Setting, out var sources))
                {
                    // A cached null means nothing was collected for this setting, which gives
                    // default.
                    value = sources?.GetData(this, fieldQuery) ?? default(DataValue);
                }
                else
                {
                    sources = FieldSources.New();
                    CollectFieldSources(sources);
                    // Only the first query for a setting uses the filtering call; later ones reuse
                    // whatever set it leaves behind.
                    value = sources.GetDataAndFilter(this, fieldQuery);

                    // An empty set is stored as null rather than dropped, so the dictionary still
                    // marks the setting as resolved.
                    if (sources.IsEmpty)
                    {
                        sources.Dispose();
                        sources = null;
                    }

                    // Keyed by setting alone, so queries that differ only in parameters share the
                    // same sources.
                    cache_fieldSources[fieldQuery.Setting] = sources;
                }

                // A parameterized value depends on its arguments, so it is not stored. A
                // RefreshValue query still writes here, replacing the old entry.
                if (!fieldQuery.HasParam)
                    CacheFieldValue(fieldQuery.Setting, true, value);
            }
            else
            {
                fieldDebugMsg?.FromCache();
            }
            contextStack.Pop();
            return value;
        }

        /// <summary>
        /// Answers from the result cache when allowed. Otherwise a result field is built by its
        /// setting, and any other field starts from InitValue and is combined with what the
        /// collected contexts return.
        /// </summary>
        DataValue IDataFieldContext.QueryField(FieldQuery fieldQuery)
        {
            var fieldDebugMsg = FieldCenter.GetDebugMsg(fieldQuery);
            fieldDebugMsg?.StartQuery(fieldQuery, this);

            if (!TryGetCachedValue(fieldQuery, false, out var value))
            {
                //計算Value
                if (fieldQuery.Setting.IsResult)
                {
                    // Result fields skip context collection and let the setting build the value
                    // from the context.
                    value = fieldQuery.Setting.GetComposedData(this, fieldQuery);
                }
                else
                {
                    value = fieldQuery.Setting.InitValue;

                    fieldDebugMsg?.InitValue(value);

                    // Disposed at the end of the block, so the collection must not be held beyond
                    // it.
                    using (var contexts = FieldContexts.New())
                    {
                        CollectContexts(fieldQuery, contexts);
                        value = fieldQuery.Setting.CombineValue(value, contexts.GetData(fieldQuery));
                    }
                }

                // Validation runs only on a cache miss; a cached value was validated before it was
                // stored.
                value = fieldQuery.Setting.ValidateValue(value);
                if (!fieldQuery.HasParam)
                    CacheFieldValue(fieldQuery.Setting, false, value);
            }
            else
            {
                fieldDebugMsg?.FromCache();
            }
            fieldDebugMsg?.EndQuery(fieldQuery, value);
            return value;
        }
        /// <summary>
        /// 這個context自身的直接數據
        /// </summary>
        protected virtual DataValue GetData(FieldQuery fieldQuery, out bool isInterested)
        {
            // By default a context contributes nothing and reports no interest; override to supply
            // this context's own value.
            isInterested = false; return default(DataValue);
        }
        /// <summary>
        /// Ignores the context argument and answers for this context.
        /// </summary>
        DataValue IFieldSource.GetData(IDataFieldContext context, FieldQuery fieldQuery, out bool isInterested)
        {
            return GetData(fieldQuery, out isInterested);
        }



        /// <summary>
        /// Same scheme as the source cache: one listener set per event setting, or null when none
        /// were collected.
        /// </summary>
        protected Dictionary<FieldEventSetting, FieldEventListeners> cache_eventListeners = new
            Dictionary<FieldEventSetting, FieldEventListeners>();
        protected virtual void CollectEventListeners(FieldEventListeners listeners)
        {
            listeners.Add(this);
        }
        public void ClearCache_EventListener()
        {
            foreach (var listeners in cache_eventListeners.Values)
            {
                listeners?.Dispose();
            }
            cache_eventListeners.Clear();
        }
        /// <summary>
        /// Runs this context's listeners for an event raised elsewhere, reusing the per-setting
        /// listener set after the first call.
        /// </summary>
        void IDataFieldContext.OnEvent_Internal(FieldEvent fieldEvent)
        {
            contextStack.Push(fieldEvent.SourceContext);
            if (cache_eventListeners.TryGetValue(fieldEvent.Setting, out var listeners))
            {
                listeners?.OnEvent(this, fieldEvent);
            }
            else
            {
                listeners = FieldEventListeners.New();
                CollectEventListeners(listeners);
                listeners.OnEventAndFilter(this, fieldEvent);

                if (listeners.IsEmpty)
                {
                    listeners.Dispose();
                    listeners = null;
                }

                cache_eventListeners[fieldEvent.Setting] = listeners;
            }
            contextStack.Pop();
        }
        /// <summary>
        /// Public entry: every collected context receives the event, and nothing is returned.
        /// </summary>
        void IDataFieldContext.OnEvent(FieldEvent fieldEvent)
        {
            var fieldDebugMsg = FieldCenter.GetDebugMsg(fieldEvent);
            fieldDebugMsg?.StartEvent(fieldEvent, this);

            using (var contexts = FieldContexts.New())
            {
                CollectContexts(fieldEvent, contexts);
                contexts.OnEvent(fieldEvent);
            }

            fieldDebugMsg?.EndEvent(fieldEvent, this);
        }
        /// <summary>
        /// 這個context自身會接收到的Event
        /// </summary>
        protected virtual void OnEvent(FieldEvent e, out bool isInterested)
        {
            // Default ignores events; override to react and set isInterested.
            isInterested = false;
        }
        void IFieldEventListener.OnEvent(IDataFieldContext context, FieldEvent e, out bool isInterested)
        {
            OnEvent(e, out isInterested);
        }



        /// <summary>
        /// Action performers are cached per action setting the same way.
        /// </summary>
        protected Dictionary<FieldActionSetting, FieldActionPerformers> cache_actionPerformers
            = new Dictionary<FieldActionSetting, FieldActionPerformers>();
        protected virtual void CollectActionPerformers(FieldActionPerformers performers)
        {
            performers.Add(this);
        }
        public void ClearCache_ActionPerformers()
        {
            foreach (var performers in cache_actionPerformers.Values)
            {
                performers?.Dispose();
            }
            cache_actionPerformers.Clear();
        }
        /// <summary>
        /// Context-local actions are dropped unless this is the context that started them, matching
        /// the query rule.
        /// </summary>
        void IDataFieldContext.OnAction_Internal(FieldAction fieldAction)
        {
            if (fieldAction.Setting.IsContextLocal && fieldAction.SourceContext != this)
                return;
            contextStack.Push(fieldAction.SourceContext);
            if (cache_actionPerformers.TryGetValue(fieldAction.Setting, out var performers))
            {
                performers?.PerformAction(this, fieldAction);
            }
            else
            {
                performers = FieldActionPerformers.New();
                CollectActionPerformers(performers);
                performers.PerformActionAndFilter(this, fieldAction);

                if(performers.IsEmpty)
                {
                    performers.Dispose();
                    performers = null;
                }

                cache_actionPerformers[fieldAction.Setting] = performers;
            }
            contextStack.Pop();
        }
        /// <summary>
        /// Spreads the action over all collected contexts, as OnEvent does for events.
        /// </summary>
        void IDataFieldContext.OnAction(FieldAction fieldAction)
        {
            var fieldDebugMsg = FieldCenter.GetDebugMsg(fieldAction);
            fieldDebugMsg?.StartAction(fieldAction, this);

            using (var contexts = FieldContexts.New())
            {
                CollectContexts(fieldAction, contexts);
                contexts.OnAction(fieldAction);
            }

            fieldDebugMsg?.EndAction(fieldAction, this);
        }
        protected virtual void PerformAction(FieldAction fieldAction, out bool isInterested)
        {
            isInterested = false;
        }
        void IFieldActionPerformer.PerformAction(IDataFieldContext context, FieldAction fieldAction, out bool isInterested)
        {
            PerformAction(fieldAction, out isInterested);
        }

        /// <summary>
        /// Static, so every context shares it. Each Push in the internal methods is paired with a
        /// Pop in the same call, so nested calls across contexts unwind in order.
        /// </summary>
        private static Stack<IDataFieldContext> contextStack = new Stack<IDataFieldContext>();

        #region Caching
        /// <summary>
        /// Holds final results from QueryField.
        /// </summary>
        private Dictionary<DataFieldSetting, DataValue> cache_values = new Dictionary<DataFieldSetting, DataValue>();
        /// <summary>
        /// Holds this context's own contributions from QueryField_Internal, kept apart because the
        /// two differ for the same setting.
        /// </summary>
        private Dictionary<DataFieldSetting, DataValue> cache_values_local = new Dictionary<DataFieldSetting, DataValue>();
        public void ClearCache_Values()
        {
            cache_values.Clear();
            cache_values_local.Clear();
        }


        private void CacheFieldValue(DataFieldSetting field, bool local, DataValue value)
        {
            if (!EnableValueCaching)
                return;
            if (local)
            {
                cache_values_local[field] = value;
            }
            else
            {
                cache_values[field] = value;
            }
        }
        /// <summary>
        /// Misses whenever caching is off, the query has parameters, the setting forbids caching or
        /// a refresh was asked, so those queries always recompute.
        /// </summary>
        private bool TryGetCachedValue(FieldQuery query, bool local, out DataValue value)
        {
            if (EnableValueCaching && !query.HasParam &&
                query.Setting.AllowCache && !query.RefreshValue)
            {
                if (local)
                {
                    return cache_values_local.TryGetValue(query.Setting, out value);
                }
                else
                {
                    return cache_values.TryGetValue(query.Setting, out value);
                }
            }

            value = default(DataValue);
            return false;
        }
        #endregion


    }
}
