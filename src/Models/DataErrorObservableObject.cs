/*
 * Base for bindable objects that report validation errors through IDataErrorInfo by checking a
 * property's DataAnnotations attributes whenever its error is requested.
 */
using GalaSoft.MvvmLight;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace NortaRix.Lib.WPF.Models
{
	/// <summary>
	/// 带数据错误的Observable实体对象基类
	/// </summary>
	public class DataErrorObservableObject: ObservableObject, IDataErrorInfo
	{

		#region [ >>>>>>>>>>>>>>>>>> 属性 - Error [ 错误信息 ]

		/// <summary>
		/// **错误信息
		/// </summary>
		private String m_Error;
		public virtual String Error 
		{
			get { return m_Error; }
			protected set { Set(ref m_Error, value); }
		}

		#endregion [ <<<<<<<<<<<<<<< 属性 - Error [ 错误信息 ]




		#region    [**属性[1]** >>>>>>>>>>>>>>>> 索引]

		/// <summary>
		/// 索引
		/// </summary>
		/// <param name="columnName"></param>
		/// <returns></returns>
		public String this[string columnName]
		{
			get
			{
				// Looks the property up by name on the runtime type and then tests its current
				// value against each ValidationAttribute declared on it. The ErrorMessage of the
				// first attribute that fails is returned, and null means the value passed every
				// check.
				PropertyInfo pi = GetType().GetProperty(columnName);
				Object value = pi.GetValue(this, null);
				Object[] attributes = pi.GetCustomAttributes(false);
				if (attributes != null && attributes.Length > 0)
				{
					foreach (var item in attributes)
					{
						if (item is ValidationAttribute)
						{
							var validationAttribute = item as ValidationAttribute;
							if (!validationAttribute.IsValid(value))
							{
								return validationAttribute.ErrorMessage;
							}
						}
					}
				}

				return null;
			}
		}
		#endregion [**属性[1]** <<<<<<<<<<<<<<<< 索引]
	}
}
