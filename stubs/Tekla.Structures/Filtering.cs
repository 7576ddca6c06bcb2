// Stand-in for the host CAD program's API (Tekla.Structures.Filtering): plain holders of the
// filter expressions Multi_converter builds.
using System.Collections.Generic;

namespace Tekla.Structures.Filtering
{
    public abstract class FilterExpression
    {
    }

    public enum NumericOperatorType
    {
        IS_EQUAL
    }

    public enum BinaryFilterOperatorType
    {
        BOOLEAN_AND,
        BOOLEAN_OR
    }

    public class NumericConstantFilterExpression : FilterExpression
    {
        public NumericConstantFilterExpression(int value)
        {
            Value = value;
        }

        public NumericConstantFilterExpression(TeklaStructuresDatabaseTypeEnum value)
        {
            Value = (int)value;
        }

        public int Value { get; }
    }

    public class BinaryFilterExpression : FilterExpression
    {
        public BinaryFilterExpression(FilterExpression left, NumericOperatorType operatorType, FilterExpression right)
        {
            Left = left;
            OperatorType = operatorType;
            Right = right;
        }

        public FilterExpression Left { get; }
        public NumericOperatorType OperatorType { get; }
        public FilterExpression Right { get; }
    }

    public class BinaryFilterExpressionItem
    {
        public BinaryFilterExpressionItem(FilterExpression expression)
        {
            Expression = expression;
        }

        public BinaryFilterExpressionItem(FilterExpression expression, BinaryFilterOperatorType operatorType) : this(expression)
        {
            OperatorType = operatorType;
        }

        public FilterExpression Expression { get; }
        public BinaryFilterOperatorType? OperatorType { get; }
    }

    public class BinaryFilterExpressionCollection : FilterExpression
    {
        public List<BinaryFilterExpressionItem> Items { get; } = new List<BinaryFilterExpressionItem>();

        public void Add(BinaryFilterExpressionItem item)
        {
            Items.Add(item);
        }
    }
}

namespace Tekla.Structures.Filtering.Categories
{
    public static class ObjectFilterExpressions
    {
        /// <summary>
        /// Empty here, while the host's category expressions name the property a filter tests, so a
        /// Phase test and a Type test differ only in their constant.
        /// </summary>
        public class Phase : FilterExpression
        {
        }

        public class Type : FilterExpression
        {
        }
    }
}
