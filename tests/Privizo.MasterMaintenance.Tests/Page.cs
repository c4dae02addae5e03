using System;
using System.Reactive.Concurrency;
using System.Reflection;
using Privizo.MasterMaintenance.Models;
using Reactive.Bindings;

namespace Privizo.MasterMaintenance.Tests
{
    /// <summary>
    /// Creates a page's view model as the container does and reaches its members by name. Most
    /// view models are internal, and Mono aborts when a test reaches an internal member of the
    /// tool directly (it then reads the tool's assembly attributes, one of which is WPF's).
    /// </summary>
    internal static class Page
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static object Create(string page, params object[] arguments)
        {
            // No UI dispatcher here: reactive values and commands take effect at once.
            ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
            var type = typeof(LoginModel).Assembly.GetType($"Privizo.MasterMaintenance.Pages.{page}.ViewModels.{page}ViewModel", true);
            return Activator.CreateInstance(type, All, null, arguments, null);
        }

        public static T Get<T>(object viewModel, string property)
        {
            return (T)viewModel.GetType().GetProperty(property, All).GetValue(viewModel);
        }

        public static object Call(object viewModel, string method, params object[] arguments)
        {
            try
            {
                return viewModel.GetType().GetMethod(method, All).Invoke(viewModel, arguments);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
