// Stand-in for MvvmCross.Binding (not served here): the binding context and the fluent binding set the activities use.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        event EventHandler DataContextChanged;
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                    return;
                _dataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner self)
            where TOwner : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TOwner, TSource>(self);
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<IMvxFluentBinding> _bindings = new List<IMvxFluentBinding>();

        public MvxFluentBindingDescriptionSet(TOwner owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChild, TSource> Bind<TChild>(TChild child) where TChild : class
        {
            var binding = new MvxFluentBindingDescription<TChild, TSource>(child);
            _bindings.Add(binding);
            return binding;
        }

        // Sets each target from the owner's DataContext now and whenever the DataContext changes.
        public void Apply()
        {
            // Unlike MvvmCross, whose bindings also follow PropertyChanged on the source's
            // properties, this stub sets the targets only here and again when the DataContext
            // object itself is replaced, so a view model property that changes later does not
            // reach its target.
            var context = _owner.BindingContext;
            var bindings = _bindings.ToArray();
            void Update()
            {
                foreach (var binding in bindings)
                    binding.Update(context.DataContext);
            }
            Update();
            context.DataContextChanged += (s, e) => Update();
        }
    }

    internal interface IMvxFluentBinding
    {
        void Update(object dataContext);
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBinding where TTarget : class
    {
        private readonly TTarget _target;
        private PropertyInfo _targetProperty;
        private Func<TSource, object> _sourcePath;

        public MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            var body = targetPropertyPath.Body is UnaryExpression unary ? unary.Operand : targetPropertyPath.Body;
            _targetProperty = (PropertyInfo)((MemberExpression)body).Member;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            _sourcePath = sourcePropertyPath.Compile(preferInterpretation: true);
            return this;
        }

        // A data context that is not a TSource gives the target null.
        void IMvxFluentBinding.Update(object dataContext)
        {
            var value = dataContext is TSource source ? _sourcePath(source) : null;
            _targetProperty.SetValue(_target, value);
        }
    }
}

// DR/Helpers/LocationHelper imports this namespace and uses nothing from it.
namespace MvvmCross.Binding.Extensions
{
    internal static class MvxBindingExtensions
    {
    }
}
