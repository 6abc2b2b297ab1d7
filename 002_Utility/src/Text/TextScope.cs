/*
 * Scopes that change a TextBuilder's state in Start and undo it in End; Dispose calls End, so a
 * scope fits a using block. IndentScope raises the indent level, and CurlyBraceScope wraps that
 * with braces written at the outer level.
 */
using System;

namespace Utility.Text
{
    public abstract class TextScope : IDisposable
    {
        protected TextBuilder builder;

        protected abstract void OnStart();
        protected abstract void OnEnd();

        protected TextScope(TextBuilder builder)
        {
            this.builder = builder;
        }

        public TextScope Start()
        {
            OnStart();
            return this;
        }

        public void End()
        {
            OnEnd();
        }

        void IDisposable.Dispose()
        {
            End();
        }
    }

    public class IndentScope : TextScope
    {
        int indent;

        int indentRecord;

        public IndentScope(TextBuilder builder, int indent = 1) : base(builder)
        {
            this.indent = indent;
            // The level is recorded when the scope is constructed, not in Start, so End restores
            // the level the builder had at construction.
            this.indentRecord = builder.IndentLevel;
        }

        protected override void OnStart()
        {
            builder.IndentLevel += indent;
        }

        protected override void OnEnd()
        {
            builder.IndentLevel = indentRecord;
        }
    }

    public class CurlyBraceScope : IndentScope
    {
        public CurlyBraceScope(TextBuilder builder) : base(builder)
        {
        }

        protected override void OnStart()
        {
            builder.AppendLine("{");
            base.OnStart();
        }

        protected override void OnEnd()
        {
            base.OnEnd();
            builder.AppendLine("}");
        }
    }
}
