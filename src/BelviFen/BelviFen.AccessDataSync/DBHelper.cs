/*
 * Wraps NHibernate in static helpers for adding, reading, updating and deleting entities and for
 * running raw SQL against one shared session factory. GetInstance must run before any other call,
 * because every operation opens its session from _sessionFactory, which stays null until then. The
 * connection string is read only while GetInstance builds the factory, so ConnectString has to be
 * set before that call. Each operation opens its own session and transaction and commits once. On
 * a HibernateException most methods log it and return false, default(T), an empty list or 0, while
 * the two batch update and delete methods rethrow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Cfg;
using BelviFen.Log;

namespace BelviFen.AccessDataSync
{
    public class DBHelper
    {
        /// <summary>
        /// Used only when the configured driver is SQLite; with any other driver the connection
        /// string from the configuration file stays in force.
        /// </summary>
        private static string connectString = "Data Source=BelviFen.db";
        /// <summary>
        /// Write-only, and it changes nothing for an existing factory: the new value is picked up
        /// only by the next GetInstance call.
        /// </summary>
        public static string ConnectString
        {
            set { connectString = value; }
        }
        /// <summary>
        /// Shared by every method below and replaced on each GetInstance call.
        /// </summary>
        private static ISessionFactory _sessionFactory;
        /// <summary>
        /// 获取Configuration实例
        /// </summary>
        /// <returns>Configuration</returns>
        private static Configuration GetConfig()
        {
            //config配置
            Configuration config = new Configuration();
            //加载config文件
            config.Configure();
            // The override applies only when the driver property is exactly this string, so any
            // other driver name keeps the file's own connection string.
            if ("NHibernate.Driver.SQLite20Driver".Equals(config.GetProperty(NHibernate.Cfg.Environment.ConnectionDriver)))
            {
                config.SetProperty(NHibernate.Cfg.Environment.ConnectionString, connectString);
            }
            return config;
        }
        /// <summary>
        /// 获取ISessionFactory实例
        /// </summary>
        /// <returns></returns>
        public static void GetInstance()
        {
            //获取Configuration
            Configuration config = DBHelper.GetConfig();
            //建立SessionFactory
            _sessionFactory = config.BuildSessionFactory();
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="entity">添加的实体</param>
        public static bool AddEntity(Object entity)
        {
            bool isSuccess = false;
            // Each call gets a fresh session, so the entity is saved in a unit of work of its own
            // and nothing is cached between calls.
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //数据库保存实体
                        session.Save(entity);
                        //事物提交
                        transaction.Commit();
                        // Set only after Commit returns, so a failure in either Save or Commit
                        // leaves the result false.
                        isSuccess = true;
                    }
                    catch (HibernateException e)
                    {
                        // No explicit Rollback here; the uncommitted transaction is left to the
                        // using block's disposal, and only HibernateException is caught, so other
                        // exceptions reach the caller.
                        LogHelper.Error(e.Message, e);
                    }
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 根据hql语句查询返回第一个实体
        /// </summary>
        /// <typeparam name="T">返回类对象</typeparam>
        /// <param name="strHQL">HQL语句</param>
        /// <returns></returns>
        public static T GetEntitie<T>(string strHQL, Hashtable parameter = null)
        {
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //创建HQL查询
                        IQuery query = session.CreateQuery(strHQL);
                        // A null table means the query runs unbound; each key's ToString() becomes
                        // the parameter name, so a key "id" binds ":id" in the HQL.
                        if (parameter != null)
                        {
                            foreach (DictionaryEntry param in parameter)
                            {
                                query.SetParameter(param.Key.ToString(), param.Value);
                            }
                        }
                        //获取集合
                        IList<T> list = query.List<T>();
                        // Committed before the first row is picked, so the caller gets the entity
                        // whether or not the list is empty.
                        transaction.Commit();
                        //结果集是否有效
                        if (list.Count > 0)
                        {
                            //返回实体
                            return list[0];
                        }
                        else
                            return default(T);
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                        // Same value as an empty result, so the caller cannot tell "no row" from
                        // "query failed": null for reference types, 0 for an int.
                        return default(T);
                    }

                }
            }

        }

        /// <summary>
        /// 根据hql语句查询返回一个实体集合
        /// </summary>
        /// <typeparam name="T">返回对象类型</typeparam>
        /// <param name="strHQL">HQL语句</param>
        /// <returns>集合实体</returns>
        public static IList<T> GetEntities<T>(string strHQL, Hashtable parameter = null)
        {
            // Binds parameters the same way as GetEntitie but keeps every row instead of the
            // first.
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //创建HQL查询
                        IQuery query = session.CreateQuery(strHQL);
                        if (parameter != null)
                        {
                            foreach (DictionaryEntry param in parameter)
                            {
                                query.SetParameter(param.Key.ToString(), param.Value);
                            }
                        }
                        //获取集合
                        IList<T> list = query.List<T>();
                        transaction.Commit();
                        return list;
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                        // An empty list rather than null, so callers can iterate the result
                        // without a null check even after a failure.
                        return new List<T>();
                    }

                }
            }

        }
        /// <summary>
        /// 查询返回该类型的全部实体集合
        /// </summary>
        /// <typeparam name="T">返回对象类型</typeparam>
        /// <returns>集合实体</returns>
        public static IList<T> GetEntityAll<T>() where T : class
        {
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    // The transaction is never committed here; the list is returned straight from
                    // the query and the transaction is disposed with the session.
                    try
                    {
                        //获取集合
                        return session.QueryOver<T>().List();
                    }
                    catch (HibernateException e)
                    {
                        LogHelper.Error(e.Message, e);
                        // A failure gives the same empty list as a type with no stored rows.
                        return new List<T>();
                    }

                }
            }

        }

        /// <summary>
        /// 批量添加多条数据
        /// </summary>
        /// <param name="entities">泛型对象集合</param>
        /// <returns>true 成功 false 失败</returns>
        public static bool AddBatchEntity(List<object> entities)
        {
            bool isSuccess = false;
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //通过for循环读取对象集合
                        for (int i = 0; i < entities.Count; i++)
                        {
                            // Skips objects the session already tracks, so the same object
                            // reference twice within one flush window is saved once.
                            if (!session.Contains(entities[i]))
                                //添加进数据库
                                session.Save(entities[i]);
                            // 缓存量到达一定程度、将其转移到数据库 防止异常
                            if (i % 1000 == 0)
                            {
                                // i % 1000 == 0 fires at i = 0, 1000, 2000..., so for 2500
                                // entities flushes happen after indices 0, 1000 and 2000 and the
                                // last 499 go out at Commit; Clear then drops tracked objects to
                                // bound session memory.
                                session.Flush();
                                session.Clear();
                            }
                        }
                        transaction.Commit();
                        isSuccess = true;
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                    }
                }
                // Stays false whenever a HibernateException rolled the whole batch back, since all
                // saves share one transaction.
                return isSuccess;
            }

        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="entity">更新的实体object</param>
        public static bool UpdateEntity(object entity, object key = null)
        {
            bool isSuccess = false;
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        // With no key, NHibernate takes the identifier from the entity itself;
                        // with a key, that value is used as the identifier of the row to update.
                        if (key == null)
                        {
                            //数据库保存实体
                            session.Update(entity);
                        }
                        else
                        {
                            session.Update(entity, key);
                        }
                        //事物提交
                        transaction.Commit();
                        // True only after Commit succeeds.
                        isSuccess = true;
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                    }
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// 批量修改数据
        /// </summary>
        /// <param name="entities">修改数据集合</param>
        public static bool BatchUpdateEntity(List<object> entities)
        {
            bool isSuccess = false;
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //通过for循环读取对象集合
                        for (int i = 0; i < entities.Count; i++)
                        {
                            //添加进数据库
                            session.Update(entities[i]);
                            // 缓存量到达一定程度、将其转移到数据库 防止异常
                            if (i % 20 == 0)
                            {
                                // The window here is 20, so flushes run after indices 0, 20, 40
                                // and so on; for 45 entities the last four are written at Commit.
                                session.Flush();
                                session.Clear();
                            }
                        }

                        //事物提交
                        transaction.Commit();
                        isSuccess = true;
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                        // Unlike AddBatchEntity, the exception is rethrown after rollback and
                        // logging, so callers must catch it.
                        throw e;
                    }
                }
                // Only reached after a successful commit, because a HibernateException is rethrown
                // and other exceptions are not caught, so this always returns true.
                return isSuccess;
            }

        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="entity">更新的实体object</param>
        public static bool DeleteEntity(object entity)
        {
            // Deletes one entity in its own session and transaction; a HibernateException is
            // rolled back and logged, giving false.
            bool isSuccess = false;
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //数据库删除实体
                        session.Delete(entity);
                        //事物提交
                        transaction.Commit();
                        // True only once the delete has been committed.
                        isSuccess = true;
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                    }
                }

            }
            return isSuccess;
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="entity">更新的实体object</param>
        public static bool BatchDeleteEntity(List<object> entities)
        {
            bool isSuccess = false;
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        //通过for循环读取对象集合
                        for (int i = 0; i < entities.Count; i++)
                        {
                            //添加进数据库
                            session.Delete(entities[i]);
                            // 缓存量到达一定程度、将其转移到数据库 防止异常
                            if (i % 20 == 0)
                            {
                                // Same 20-item flush window as BatchUpdateEntity, starting with a
                                // flush after index 0.
                                session.Flush();
                                session.Clear();
                            }
                        }

                        //事物提交
                        transaction.Commit();
                        isSuccess = true;
                    }
                    catch (HibernateException e)
                    {
                        transaction.Rollback();
                        LogHelper.Error(e.Message, e);
                        // Rethrown like in BatchUpdateEntity, so the false value below is never
                        // returned.
                        throw e;
                    }
                }
                return isSuccess;
            }

        }

        /// <summary>
        /// 执行sql
        /// </summary>
        /// <param name="sql">sql</param>
        /// <param name="parameter">参数</param>
        public static int CreateSQLQuery(string sql, Hashtable parameter)
        {
            int number = 0;
            using (ISession session = _sessionFactory.OpenSession())
            {
                using (ITransaction transaction = session.BeginTransaction())
                {
                    try
                    {
                        // Native SQL rather than HQL, so table and column names must match the
                        // database; named parameters are bound the same way as in the HQL methods.
                        ISQLQuery query = session.CreateSQLQuery(sql);
                        if (parameter != null)
                        {
                            foreach (DictionaryEntry param in parameter)
                            {
                                query.SetParameter(param.Key.ToString(), param.Value);
                            }
                        }
                        // ExecuteUpdate returns the affected row count, e.g. 3 for an UPDATE that
                        // changes three rows.
                        number = query.ExecuteUpdate();
                        transaction.Commit();
                    }
                    catch (HibernateException e)
                    {
                        // Logged before the rollback, and the count stays at its initial 0.
                        LogHelper.Error(e.Message, e);
                        transaction.Rollback();
                    }
                }
                // A result of 0 means either that no rows were affected or that the statement
                // failed, and callers cannot tell these apart from the value.
                return number;
            }

        }

    }
}
