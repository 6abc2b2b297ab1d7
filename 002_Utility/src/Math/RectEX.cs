/*
 * Extends UnityEngine.Rect with helpers that build a new Rect from the source's x, y, width and
 * height. They shift, shrink, expand, split, dock, resize, move and scale it, and map points into
 * it. No method assigns to its argument, so calls can be chained. In most methods y (yMin) is the
 * side named down or bottom and yMax the side named up. Sizes are not clamped, so shrinking by
 * more than the size leaves a negative width or height.
 */
using UnityEngine;

namespace Utility.Math
{
    public static class RectEX
    {
        /// <summary>位移{xMin,yMin}= {xMin,yMin}+d</summary>
        public static Rect Shift(this Rect rect, Vector2 d)
        {
            return new Rect(rect.x + d.x, rect.y + d.y, rect.width, rect.height);
        }

        /// <summary>位移{xMin,yMin}= {xMin+x,yMin+y}</summary>
        public static Rect Shift(this Rect rect, float x, float y)
        {
            return new Rect(rect.x + x, rect.y + y, rect.width, rect.height);
        }

        /// <summary>向左位移</summary>
        public static Rect ShiftLeft(this Rect rect, float value)
        {
            return new Rect(rect.x - value, rect.y, rect.width, rect.height);
        }

        /// <summary>向右位移</summary>
        public static Rect ShiftRight(this Rect rect, float value)
        {
            return new Rect(rect.x + value, rect.y, rect.width, rect.height);
        }

        /// <summary>向上位移</summary>
        public static Rect ShiftUp(this Rect rect, float value)
        {
            return new Rect(rect.x, rect.y + value, rect.width, rect.height);
        }

        /// <summary>向下位移</summary>
        public static Rect ShiftDown(this Rect rect, float value)
        {
            return new Rect(rect.x, rect.y - value, rect.width, rect.height);
        }

        /// <summary>向左位移等量于自身width</summary>
        public static Rect ShiftLeft(this Rect rect)
        {
            // Moves the rect by its own width so it sits flush against its old left edge:
            // (10,0,30,5) becomes (-20,0,30,5).
            return new Rect(rect.x - rect.width, rect.y, rect.width, rect.height);
        }

        /// <summary>向右位移等量于自身width</summary>
        public static Rect ShiftRight(this Rect rect)
        {
            return new Rect(rect.x + rect.width, rect.y, rect.width, rect.height);
        }

        /// <summary>向上位移等量于自身height</summary>
        public static Rect ShiftUp(this Rect rect)
        {
            return new Rect(rect.x, rect.y + rect.height, rect.width, rect.height);
        }

        /// <summary>向下位移等量于自身height</summary>
        public static Rect ShiftDown(this Rect rect)
        {
            return new Rect(rect.x, rect.y - rect.height, rect.width, rect.height);
        }

        /// <summary>四周收缩</summary>
        public static Rect Shrink(this Rect rect, float width, float height)
        {
            // Half of each amount goes to each side, so the centre stays put:
            // (0,0,100,50).Shrink(10,4) gives (5,2,90,46). Negative amounts enlarge the rect.
            return new Rect(rect.x + width / 2, rect.y + height / 2, rect.width - width, rect.height - height);
        }

        /// <summary>向四周收缩，left距离左侧，up距离顶部，整体尺寸也随着left和up值减小</summary>
        public static Rect Shrink(this Rect rect, float left, float right, float up, float down)
        {
            // Only left and down move the origin, while right and up only reduce the size:
            // (0,0,100,50).Shrink(10,20,5,3) gives (10,3,70,42).
            return new Rect(rect.x + left, rect.y + down, rect.width - left - right, rect.height - up - down);
        }

        public static Rect Shrink(this Rect rect, RectOffset offset)
        {
            // RectOffset.horizontal is left+right and vertical is top+bottom. Here offset.top is
            // added to y, so the top offset is applied at yMin.
            return new Rect(rect.x + offset.left, rect.y + offset.top, rect.width - offset.horizontal, rect.height - offset.vertical);
        }

        /// <summary>双向平均缩短宽度</summary>
        public static Rect ShrinkWidth(this Rect rect, float width)
        {
            return new Rect(rect.x + width / 2, rect.y, rect.width - width, rect.height);
        }

        /// <summary>靠左缩短宽度</summary>
        public static Rect ShrinkWidth(this Rect rect, float left, float right)
        {
            // Left moves xMin inward and right pulls xMax in.
            return new Rect(rect.x + left, rect.y, rect.width - left - right, rect.height);
        }

        /// <summary>双向平均缩短高度</summary>
        public static Rect ShrinkHeight(this Rect rect, float height)
        {
            return new Rect(rect.x, rect.y + height / 2, rect.width, rect.height - height);
        }

        /// <summary>靠下缩短高度</summary>
        public static Rect ShrinkHeight(this Rect rect, float up, float down)
        {
            // Down raises yMin and up lowers yMax.
            return new Rect(rect.x, rect.y + down, rect.width, rect.height - up - down);
        }

        /// <summary>靠右缩短宽度</summary>
        public static Rect ShrinkRight(this Rect rect, float value)
        {
            // Only width changes, so xMin stays fixed and xMax moves left.
            return new Rect(rect.x, rect.y, rect.width - value, rect.height);
        }

        /// <summary>靠左缩短宽度 同时会向右侧位移:(x + value)</summary>
        public static Rect ShrinkLeft(this Rect rect, float value)
        {
            return new Rect(rect.x + value, rect.y, rect.width - value, rect.height);
        }

        /// <summary>靠上缩短高度</summary>
        public static Rect ShrinkUp(this Rect rect, float value)
        {
            return new Rect(rect.x, rect.y, rect.width, rect.height - value);
        }

        /// <summary>靠下缩短高度 同时会向下侧位移:(y + value)</summary>
        public static Rect ShrinkDown(this Rect rect, float value)
        {
            // Raising y by value while cutting height by the same amount keeps yMax fixed.
            return new Rect(rect.x, rect.y + value, rect.width, rect.height - value);
        }

        /// <summary>四周扩大</summary>
        public static Rect Expand(this Rect rect, float width, float height)
        {
            // Undoes Shrink(width, height) for the same amounts: (5,2,90,46).Expand(10,4) returns
            // (0,0,100,50).
            return new Rect(rect.x - width / 2, rect.y - height / 2, rect.width + width, rect.height + height);
        }

        /// <summary>向四周扩大，left距离左侧，up距离顶部，整体尺寸也随着left和up值增大，其他侧不变</summary>
        public static Rect Expand(this Rect rect, float left, float right, float up, float down)
        {
            // Left and down push the origin outward, while right and up only add size.
            return new Rect(rect.x - left, rect.y - down, rect.width + left + right, rect.height + up + down);
        }

        /// <summary>双向平均扩大宽度</summary>
        public static Rect ExpandWidth(this Rect rect, float width)
        {
            return new Rect(rect.x - width / 2, rect.y, rect.width + width, rect.height);
        }

        /// <summary>靠左扩大宽度</summary>
        public static Rect ExpandWidth(this Rect rect, float left, float right)
        {
            return new Rect(rect.x - left, rect.y, rect.width + left + right, rect.height);
        }

        /// <summary>双向平均扩大高度</summary>
        public static Rect ExpandHeight(this Rect rect, float height)
        {
            return new Rect(rect.x, rect.y - height / 2, rect.width, rect.height + height);
        }

        /// <summary>靠下扩大高度</summary>
        public static Rect ExpandHeight(this Rect rect, float up, float down)
        {
            return new Rect(rect.x, rect.y - down, rect.width, rect.height + up + down);
        }

        /// <summary>靠右扩大宽度</summary>
        public static Rect ExpandRight(this Rect rect, float value)
        {
            return new Rect(rect.x, rect.y, rect.width + value, rect.height);
        }

        /// <summary>靠左扩大宽度 同时会向左侧位移:(x - value)</summary>
        public static Rect ExpandLeft(this Rect rect, float value)
        {
            // Moving x left by the added width keeps xMax fixed.
            return new Rect(rect.x - value, rect.y, rect.width + value, rect.height);
        }

        /// <summary>靠上扩大高度</summary>
        public static Rect ExpandUp(this Rect rect, float value)
        {
            return new Rect(rect.x, rect.y, rect.width, rect.height + value);
        }

        /// <summary>靠下扩大高度 同时会向下侧位移:(y - value)</summary>
        public static Rect ExpandDown(this Rect rect, float value)
        {
            // yMax stays fixed while yMin moves down by value.
            return new Rect(rect.x, rect.y - value, rect.width, rect.height + value);
        }

        /// <summary>等分</summary>
        public static Rect Divide(this Rect rect, int x, int y)
        {
            // Counts of zero or less become 1, which avoids division by zero or a sign flip. Only
            // the first cell at the original origin is returned: a 90x60 rect with Divide(2,3)
            // gives a 45x20 cell, and the other cells can be reached with ShiftRight or ShiftUp.
            x = x <= 0 ? 1 : x; y = y <= 0 ? 1 : y;
            return new Rect(rect.x, rect.y, rect.width / x, rect.height / y);
        }

        /// <summary>竖向等分</summary>
        public static Rect DivideWidth(this Rect rect, int x = 2)
        {
            x = x <= 0 ? 1 : x;
            // Returns the leftmost of x equal columns.
            return new Rect(rect.x, rect.y, rect.width / x, rect.height);
        }

        /// <summary>水平等分</summary>
        public static Rect DivideHeight(this Rect rect, int y = 2)
        {
            y = y <= 0 ? 1 : y;
            // Returns the cell at yMin of y equal rows.
            return new Rect(rect.x, rect.y, rect.width, rect.height / y);
        }

        public static Rect DockRight(this Rect rect, float width)
        {
            // The strip ends flush with xMax: (0,0,100,50).DockRight(30) starts at x 70.
            return new Rect(rect.xMax - width, rect.y, width, rect.height);
        }

        public static Rect DockLeft(this Rect rect, float width)
        {
            return new Rect(rect.x, rect.y, width, rect.height);
        }

        public static Rect DockUp(this Rect rect, float height)
        {
            // The strip ends flush with yMax, at the side the up-named methods grow toward.
            return new Rect(rect.x, rect.yMax - height, rect.width, height);
        }

        public static Rect DockDown(this Rect rect, float height)
        {
            return new Rect(rect.x, rect.y, rect.width, height);
        }


        /// <summary>重定义width和height，依然保持位置</summary>
        public static Rect Resize(this Rect rect, float width, float height)
        {
            // Keeps the min corner and ignores the old size entirely.
            return new Rect(rect.x, rect.y, width, height);
        }

        /// <summary>重定义尺寸，依然保持位置</summary>
        public static Rect Resize(this Rect rect, Vector2 size)
        {
            return new Rect(rect.x, rect.y, size.x, size.y);
        }

        /// <summary>重定义width，依然保持位置</summary>
        public static Rect ResizeWidth(this Rect rect, float width)
        {
            return new Rect(rect.x, rect.y, width, rect.height);
        }

        /// <summary>重定义height，依然保持位置</summary>

        public static Rect ResizeHeight(this Rect rect, float height)
        {
            return new Rect(rect.x, rect.y, rect.width, height);
        }

        /// <summary>重定义width，保持右侧位置</summary>
        public static Rect ResizeLeftTo(this Rect rect, float width)
        {
            // Keeps xMax fixed: x 10 with width 50 has xMax 60, and ResizeLeftTo(20) gives x 40.
            return new Rect(rect.x - width + rect.width, rect.y, width, rect.height);
        }

        /// <summary>重定义width，保持left位置</summary>
        public static Rect ResizeRightTo(this Rect rect, float width)
        {
            // Keeps xMin; the same result as ResizeWidth.
            return new Rect(rect.x, rect.y, width, rect.height);
        }

        /// <summary>重定义height，保持up位置</summary>
        public static Rect ResizeDownTo(this Rect rect, float height)
        {
            // Keeps yMax fixed by moving y by the change in height.
            return new Rect(rect.x, rect.y - height + rect.height, rect.width, height);
        }

        /// <summary>重定义height，保持bottom位置</summary>

        public static Rect ResizeUpTo(this Rect rect, float height)
        {
            return new Rect(rect.x, rect.y, rect.width, height);
        }

        /// <summary>赋值x与y， 左上角移动至x，y</summary>
        public static Rect MoveTo(this Rect rect, float x, float y)
        {
            // Sets the min corner and keeps the size.
            return new Rect(x, y, rect.width, rect.height);
        }

        /// <summary>赋值x与y， 左上角移动至传入的值</summary>
        public static Rect MoveTo(this Rect rect, Vector2 position)
        {
            return new Rect(position.x, position.y, rect.width, rect.height);
        }

        /// <summary>赋值x， 左上角移动水平至x</summary>
        public static Rect MoveToX(this Rect rect, float x)
        {
            return new Rect(x, rect.y, rect.width, rect.height);
        }

        /// <summary>赋值y， 左上角移动垂直至y</summary>
        public static Rect MoveToY(this Rect rect, float y)
        {
            return new Rect(rect.x, y, rect.width, rect.height);
        }

        /// <summary>靠左边移动至x，同时会更新宽度</summary>
        public static Rect MoveLeftTo(this Rect rect, float newVal)
        {
            // Keeps xMax. If newVal passes it, the old xMax becomes the left edge and the old xMin
            // is dropped: x 0 with width 10 and newVal 15 gives (10,y,5,h).
            if (newVal <= rect.xMax)
                return new Rect(newVal, rect.y, rect.xMax - newVal, rect.height);
            else
                return new Rect(rect.xMax, rect.y, newVal - rect.xMax, rect.height);//两边对调
        }

        /// <summary>靠右边移动至x，同时会更新宽度</summary>
        public static Rect MoveRightTo(this Rect rect, float newVal)
        {
            // Keeps xMin, which equals rect.x. If newVal is below it, the old xMin becomes the
            // right edge and the old xMax is dropped: x 10 with width 5 and newVal 4 gives
            // (4,y,6,h).
            if (newVal >= rect.xMin)
                return new Rect(rect.x, rect.y, newVal - rect.x, rect.height);
            else
                return new Rect(newVal, rect.y, rect.x - newVal, rect.height);//两边对调
        }

        /// <summary>移动中心点，会整体位移</summary>
        public static Rect MoveCenterTo(this Rect rect, float x, float y)
        {
            // The offset from the current centre moves every corner: (0,0,10,4) has centre (5,2),
            // so moving it to (0,0) gives d (-5,-2) and the rect (-5,-2,10,4).
            Vector2 d = new Vector2(x, y) - rect.center;
            return new Rect(rect.x + d.x, rect.y + d.y, rect.width, rect.height);
        }

        /// <summary>移动中心点，会整体位移</summary>
        public static Rect MoveCenterTo(this Rect rect, Vector2 center)
        {
            var d = center - rect.center;
            return new Rect(rect.x + d.x, rect.y + d.y, rect.width, rect.height);
        }

        /// <summary>等比缩放</summary>
        public static Rect Scale(this Rect rect, float scale)
        {
            // Scales from the min corner, not the centre: (10,10,20,20).Scale(2) gives
            // (10,10,40,40), which moves the centre from (20,20) to (30,30).
            return new Rect(rect.x, rect.y, rect.width * scale, rect.height * scale);
        }

        /// <summary>非等比缩放</summary>
        public static Rect Scale(this Rect rect, Vector2 scale)

        {
            // A negative component gives a negative width or height.
            return new Rect(rect.x, rect.y, rect.width * scale.x, rect.height * scale.y);
        }

        /// <summary>获取归一化点值</summary>
        public static Vector2 GetNormalizedPosition(this Rect rect, Vector2 position)
        {
            // The min corner maps to (0,0) and the max corner to (1,1). Points outside give values
            // below 0 or above 1. A zero width or height divides by zero and yields infinity or
            // NaN.
            Vector2 d = position - rect.min;
            return new Vector2(d.x / rect.width, d.y / rect.height);
        }
    }
}
