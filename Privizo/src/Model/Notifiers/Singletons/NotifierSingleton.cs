/*
 * Generic base that gives each channel type T its own lazily built instance, since every closed
 * generic type has a separate static field, plus a Received event. Notify(id) broadcasts the id so
 * that notifiers can skip their own post.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Privizo.Model.Notifiers.Singletons
{
	public abstract class NotifierSingleton<T>
		where T : class, INotifierSingleton
	{
		#region properties

		private static readonly Lazy<T> _instance = new Lazy<T>(() =>
		{
			// Creation throws if T has any public constructor, so no second channel of that type
			// can exist.
			if (typeof(T).GetConstructors(BindingFlags.Instance | BindingFlags.Public).Any())
			{
				throw new Exception("publicコンストラクタ不許可");
			}

			return (typeof(T)
				// non-publicコンストラクタ全部引っ張る。
				.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
				// 引数0個のコンストラクタを取得。
				.FirstOrDefault(x => x.GetParameters().Length == 0)
				// 無い場合は例外。
				?? throw new Exception("引数無しのnon-publicコンストラクタ必須"))
				// コンストラクタ呼び出し。
				.Invoke(new object[] { }) as T;
		});

		public static T Instance
		{
			get
			{
				return _instance.Value;
			}
		}

		#region INotifierSingleton implementation

		public virtual event EventHandler<NotifyReceivedEventArgs> Received;                               //イベント

		#endregion INotifierSingleton implementation

		#endregion properties

		#region constructors

		protected NotifierSingleton()
		{
		}

		#endregion constructors

		#region methods

		public virtual void Notify(Guid id)
		{
			Received?.Invoke(this, new NotifyReceivedEventArgs(id));
		}

		#endregion methods
	}
}
